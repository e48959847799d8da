// Test host: a fresh engine, platform stand-in and game statics for each test, and the frames that move it on.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using M3;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class Host : IDisposable
	{
		static PlatformServer.Server server;

		protected PlatformServer.Server Server { get { return server; } }

		protected Host()
		{
			if (server == null)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				server = new PlatformServer.Server(port);
			}
			server.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "match3-tests", Guid.NewGuid().ToString("N"));
			Restart(true);
			FB.Reset();
		}

		/// <summary>A start of the app: the process's statics are new; unless clearPrefs, PlayerPrefs and files stay, as on a second start.</summary>
		protected static void Restart(bool clearPrefs = false)
		{
			Engine.Reset(clearPrefs);
			Player.Destroy();
			SetStatic(typeof(UISplash), "splashShown", false);
			SetStatic(typeof(AltitudePlatformMgr), "sessionId", null);
			SetStatic(typeof(AdsMgr), "isReady", false);
			SetStatic(typeof(AdsMgr), "current", -1);
			SetStatic(typeof(AdsMgr), "filenames", null);
			SetStatic(typeof(AdsMgr), "mapping", null);
			// The shipped config points at the stand-in's default port; this run's stand-in listens elsewhere.
			AltitudePlatformConfig config = AltitudePlatformConfig.Instance;
			foreach (FieldInfo field in typeof(AltitudePlatformConfig).GetFields())
			{
				if (field.FieldType == typeof(string))
					field.SetValue(config, ((string)field.GetValue(config)).Replace("127.0.0.1:" + PlatformServer.Server.DefaultPort, "127.0.0.1:" + server.Port));
			}
			config.ActiveDetails.altitudeURL = server.BaseUrl;
		}

		public virtual void Dispose()
		{
			Assert.Empty(Engine.Exceptions);
		}

		protected static void SetStatic(Type type, string name, object value)
		{
			type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
		}

		/// <summary>Registers and verifies the number through the game's own platform calls, as the gates do: the stand-in issues its session.</summary>
		protected static Player Register(string min)
		{
			AltitudePlatformMgr platform = AltitudePlatformMgr.Instance;
			bool verified = false;
			platform.ApiCreateUser(min, ok => platform.ApiVerifyUser(min, server.GetVerificationCode(min), r => verified = r == AltitudePlatformMgr.VerifyResponse.Valid));
			Wait(() => verified);
			Player.GetInstance().SetMIN(min);
			return Player.GetInstance();
		}

		/// <summary>Loads the registered Splash scene (on a phone, where Facebook is real) and plays the splash, as its animation event does.</summary>
		protected static void PlaySplash()
		{
			Application.platform = RuntimePlatform.Android;
			Application.LoadLevel("Splash");
			Engine.RunFrames(2);	// loaded, then started: the splash animation ends later
			GameObject.Find("UISplash").SendMessage("OnSplashAnimDone");
		}

		/// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
		protected static void Until(Func<bool> condition, int maxFrames = 20000)
		{
			Assert.True(Engine.RunUntil(condition, maxFrames), "condition not reached");
		}

		/// <summary>Until, with the clock moved on a little each frame while no request is out (so none times out), so that the game's timed polls come round sooner.</summary>
		protected static void Wait(Func<bool> condition)
		{
			Until(() => { if (HTTP.Request.Pending == 0) Engine.Skip(0.01f); return condition(); });
		}

		/// <summary>True when the window object exists and is active.</summary>
		protected static bool Showing(string window)
		{
			return GameObject.Find(window) != null;
		}

		/// <summary>The settings window shown, its toggles wired to its handlers as the scene wires them.</summary>
		protected static UISettings Settings()
		{
			UISettings settings = Get<UISettings>("UISettings");
			settings.musicToggle.onValueChanged.AddListener(settings.OnMusicToggle);
			settings.sfxToggle.onValueChanged.AddListener(settings.OnSFXToggle);
			PRITANEX.Game.GetUIMgr().Show("UISettings");
			return settings;
		}

		protected static T Get<T>(string objectName) where T : Component
		{
			foreach (T item in Resources.FindObjectsOfTypeAll<T>())
			{
				if (item.gameObject.name == objectName)
					return item;
			}
			return null;
		}
	}
}
