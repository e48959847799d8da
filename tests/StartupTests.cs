/*
 * Checks the splash start-up against the test server: token request, version check, default
 * settings and ad downloads, ending at the register gate on the Menu scene. Splash registers the
 * scenes and plays the splash, and Sent counts requests by exact path so tests can confirm each
 * step ran a set number of times. ClosedUrl gives a loopback port with no listener. Tests point
 * the config or the manager at it to reach the no-net window, then switch back to the test server
 * and retry.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using M3;
using PRITANEX;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartupTests : Host
	{
		internal static void Splash()
		{
			Scenes.Register();
			PlaySplash();
		}

		/// <summary>A loopback address nothing listens on.</summary>
		internal static string ClosedUrl()
		{
			// Port 0 lets the system choose a free port. Stopping the listener releases that port,
			// while LocalEndpoint still reports it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			probe.Stop();
			return "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		}

		int Sent(string path)
		{
			return Server.Requests.Count(r => r.Path == path);
		}

		[Fact]
		public void NewPlayerReachesTheRegisterGate()
		{
			Splash();
			Until(() => Showing("UIRegisterGate"));
			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.Equal(new[] { "/oauth2/access_token/", "/check_version/", "/settings/default/", "/ads/ad1.jpg", "/ads/ad2.jpg" }, Server.Requests.Select(r => r.Path));
			Assert.True(FB.IsInitialized);
			Assert.NotNull(GameObject.Find("[CheatListener]"));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]	// the token is granted, then the version check finds no server
		public void NoServerShowsNoNetAndRetryRunsTheStartUpOnceItAnswers(bool tokenGranted)
		{
			if (!tokenGranted)
				AltitudePlatformConfig.Instance.ActiveDetails.altitudeURL = ClosedUrl();
			Splash();
			if (tokenGranted)
			{
				// Waits until no request is pending, so the token has been granted before the URL
				// changes and only the version check fails.
				SpinWait.SpinUntil(() => HTTP.Request.Pending == 0);
				AltitudePlatformMgr.Instance.altitudeURL = ClosedUrl();
			}
			Until(() => Showing("UINoNet"));
			UINoNet noNet = Get<UINoNet>("UINoNet");
			noNet.OnRetryClick();
			Until(() => !Showing("UILoading"));
			Assert.True(Showing("UINoNet"));
			AltitudePlatformMgr.Instance.altitudeURL = Server.BaseUrl;
			noNet.OnRetryClick();
			Until(() => Showing("UIRegisterGate"));
			// After the successful retry each step was sent exactly once, so the failed attempts
			// never reached these paths.
			Assert.Equal(new[] { 1, 1 }, new[] { Sent("/check_version/"), Sent("/settings/default/") });
		}

		[Fact]
		public void OutdatedVersionOpensTheStoreAndQuits()
		{
			// A minimum version above the app's makes the start-up open the store page and quit
			// without fetching settings.
			Server.SetMinimumVersion("999.0");
			Splash();
			Until(() => Engine.QuitRequested);
			Assert.Equal(new[] { "market://details?id=game" }, Engine.OpenedUrls);
			Assert.Equal(0, Sent("/settings/default/"));
		}

		[Fact]
		public void SecondSplashSkipsStraightToTheFlow()
		{
			Splash();
			Until(() => Showing("UIRegisterGate"));
			// A lost connection reloads Splash, which this time skips the splash window, shows
			// loading and runs the version check a second time.
			GameFlow.ConnectionLost();
			Until(() => Application.loadedLevelName == "Splash");
			Assert.False(Showing("UISplash"));
			Assert.True(Showing("UILoading"));
			Until(() => Showing("UIRegisterGate"));
			Assert.Equal(2, Sent("/check_version/"));
		}
	}
}
