// Loading-screen ads, audio, analytics and audit, cheats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using M3;
using PRITANEX;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ServicesTests : Host
	{
		/// <summary>
		/// Folder under the persistent data path that holds the ad list and the downloaded ad
		/// images.
		/// </summary>
		static string AdsDir { get { return Path.Combine(Application.persistentDataPath, "_AdsMgr_"); } }

		/// <summary>Plays the splash until the register gate shows: settings, ads and the Loading state are done.</summary>
		static void Start(params string[] menuWindows)
		{
			// The given windows are added to the menu scene before the splash plays.
			Scenes.Register(menuWindows);
			PlaySplash();
			Until(() => Showing("UIRegisterGate"));
		}

		/// <summary>A scene holding the game's managers and the given windows.</summary>
		static void Load(params string[] windows)
		{
			// A bare scene holding only Game, AltitudePlatformMgr and the given windows, run for
			// two frames before the test acts on it.
			Engine.RegisterScene("Services", () =>
			{
				new GameObject("Game", typeof(Game));
				new GameObject("AltitudePlatformMgr", typeof(AltitudePlatformMgr));
				Scenes.Windows(windows);
			});
			Application.LoadLevel("Services");
			Engine.RunFrames(2);
		}

		[Fact]
		public void LoadingScreenRotatesTheServedAdsAndATapOpensTheShownOnesLink()
		{
			Start();
			// The ad list is saved, and both served images are written starting with the same two
			// bytes.
			Assert.True(File.Exists(Path.Combine(AdsDir, "ads.json")));
			foreach (string image in new[] { "ad1.jpg", "ad2.jpg" })
				Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(AdsDir, image)).Take(2));
			UILoading loading = Get<UILoading>("UILoading");
			Sprite shown = loading.adSpace.sprite;
			// Each show must pick a different sprite from the last. With two ads the shows
			// alternate, so the third tap opens the same link as the first.
			for (int i = 0; i < 3; i++)
			{
				Game.GetUIMgr().Show("UILoading");
				Assert.NotSame(shown, loading.adSpace.sprite);
				shown = loading.adSpace.sprite;
				Assert.Equal(64, shown.texture.width);
				Assert.True(loading.adSpace.color.a > 0);
				loading.OnTapAd();
				Game.GetUIMgr().Hide("UILoading");
			}
			List<string> urls = Engine.OpenedUrls;
			// The first two taps opened both links, in whichever order the rotation started.
			Assert.Equal(new[] { "https://example.com/ad1", "https://example.com/ad2" }, urls.Take(2).OrderBy(u => u));
			Assert.Equal(urls[0], urls[2]);
		}

		[Theory]
		[InlineData("ad1.jpg ad2.jpg", "")]
		[InlineData("ad3.jpg ad2.jpg", "ad3.jpg")]
		[InlineData("", "")]
		public void ASecondStartDownloadsOnlyNewImagesAndRemovesUnmappedOnes(string images, string downloads)
		{
			// ad2 has no link.
			Func<string[], PlatformServer.Ad[]> ads = served => served.Select((image, i) => new PlatformServer.Ad("loading" + (i + 1), image,
				image == "ad2.jpg" ? null : "https://example.com/" + Path.GetFileNameWithoutExtension(image))).ToArray();
			// The first start downloads ad1 and ad2; after Restart, the second start gets the
			// case's list. With the same list nothing is downloaded. Swapping ad1 for ad3
			// downloads only ad3 and deletes ad1. An empty list downloads nothing, deletes every
			// image and leaves the ad space transparent.
			Server.SetAds(ads(new[] { "ad1.jpg", "ad2.jpg" }));
			Start();
			Restart();
			string[] served = images.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			Server.SetAds(ads(served));
			// Only requests made after this count belong to the second start.
			int before = Server.Requests.Count;
			Start();
			Assert.Equal(downloads, string.Join(" ", Server.Requests.Skip(before).Where(r => r.Path.StartsWith("/ads/")).Select(r => Path.GetFileName(r.Path))));
			Assert.Equal(served.OrderBy(s => s), Directory.GetFiles(AdsDir, "*.jpg").Select(Path.GetFileName).OrderBy(s => s));
			Game.GetUIMgr().Show("UILoading");
			Assert.Equal(served.Length > 0, Get<UILoading>("UILoading").adSpace.color.a > 0);
		}

		[Fact]
		public void AnImageThatFailsToDownloadIsNotSavedAsABanner()
		{
			// The second image sits on a path the server fails to deliver, so only ad1 reaches the
			// folder.
			Server.SetAds(new PlatformServer.Ad("loading1", "ad1.jpg", "https://example.com/ad1"), new PlatformServer.Ad("loading2", "gone/ad2.jpg", "https://example.com/ad2"));
			Start();
			Assert.Equal(new[] { "ad1.jpg" }, Directory.GetFiles(AdsDir, "*.jpg").Select(Path.GetFileName));
			Restart();
			int before = Server.Requests.Count;
			Start();
			Assert.Equal(new[] { "/ads/gone/ad2.jpg" }, Server.Requests.Skip(before).Where(r => r.Path.StartsWith("/ads/")).Select(r => r.Path));	// the same mapping asks again for what it lacks
		}

		/// <summary>The names of the clips the AudioSources played.</summary>
		static IEnumerable<string> Played()
		{
			// Sorted by name, so checks do not depend on which source played a clip or in what
			// order.
			return UnityEngine.Object.FindObjectsOfType<AudioSource>().SelectMany(s => s.played).Select(c => c.name).OrderBy(n => n);
		}

		[Fact]
		public void SoundAndMusicPlayThroughTheAudioLibUnlessMutedAcrossStarts()
		{
			Load("UISettings");
			UISettings settings = Settings();
			AudioLibBGMPlayer.Play("StoreBGM");
			AudioLibPlayer.Play("TimeAlert30");
			Assert.Equal(new[] { "StoreBGM", "TimeAlert30" }, Played());
			// Turning both toggles off stops every source, and a sound effect requested while
			// muted is not recorded.
			settings.musicToggle.isOn = false;
			settings.sfxToggle.isOn = false;
			Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
			AudioLibPlayer.Play("TimeAlert30");
			Assert.Equal(2, Played().Count());

			// The muted settings outlast a restart. Turning music back on plays the music
			// requested while muted, but not the muted sound effect.
			Restart();
			Load("UISettings");
			settings = Settings();
			Assert.False(settings.musicToggle.isOn || settings.sfxToggle.isOn);
			AudioLibBGMPlayer.Play("MenuBGM");
			AudioLibPlayer.Play("TimeAlert10");
			Assert.Empty(Played());
			settings.musicToggle.isOn = true;
			Assert.Equal(new[] { "MenuBGM" }, Played());
		}

		[Fact]
		public void EachShownWindowLogsAScreenEventToEveryProvider()
		{
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			// Console output is captured because the test reads each provider's screen event from
			// it. Restoring it in finally keeps later tests writing to the real console even if
			// Start throws.
			Console.SetOut(log);
			try
			{
				Start();
			}
			finally
			{
				Console.SetOut(console);
			}
			foreach (string provider in new[] { "GoogleAnalytics", "Swrve" })
				Assert.Contains("[" + provider + "] Screen: UIRegisterGate", log.ToString());
		}

		[Fact]
		public void AuditEntriesOutlastARestartAndLeaveOnlyOnceTheServerTookThem()
		{
			const string min = "9171234567";
			Load();
			// Logged before the restart, so the entry must survive on disk in order to be sent
			// later.
			Game.GetAuditMgr().Log(50, 150, AuditItemCode.Coin, AuditEventCode.StoreItemPurchase, "dress");
			Restart();
			Load();
			Player player = Player.GetInstance();
			player.SetMIN(min);
			Func<bool> sync = () =>
			{
				bool? synced = null;
				player.Synchronize(ok => synced = ok);
				Until(() => synced != null);
				return synced.Value;
			};
			Assert.False(sync());	// no session yet: the server refuses the sync
			bool created = false;
			// Creating the user and verifying it with the server's code gives the session that
			// lets sync succeed.
			AltitudePlatformMgr.Instance.ApiCreateUser(min, ok => created = ok);
			Until(() => created);
			AltitudePlatformMgr.VerifyResponse? verified = null;
			AltitudePlatformMgr.Instance.ApiVerifyUser(min, Server.GetVerificationCode(min), r => verified = r);
			Until(() => verified != null);
			Assert.True(sync());
			// The first successful sync uploads the saved entry once.
			Assert.Contains("dress", Assert.Single(Server.GetAuditLogs(min)));
			Assert.True(sync());
			// The next sync carries no audit_log field, so the entry was cleared after the server
			// accepted it.
			Assert.False(Server.Requests.Last(r => r.Path.EndsWith("/sync/")).Form.ContainsKey("audit_log"));
		}

		[Fact]
		public void TheOneCheatListenerKeptAcrossLoadsShowsTheCheatWindowOnItsKey()
		{
			// The cheat window is added to the menu's windows.
			Start(Scenes.MenuWindows.Append("UICheat").ToArray());
			CheatListener listener = Assert.Single(UnityEngine.Object.FindObjectsOfType<CheatListener>());
			GameObject gate = GameObject.Find("UIRegisterGate");
			// Moving to the Loading state reloads the scene: the old gate is destroyed and a new
			// one shows, yet the same single listener remains.
			Game.GetGameStateMgr().SetNextState("Loading");
			Until(() => gate == null && Showing("UIRegisterGate"));
			Assert.Same(listener, Assert.Single(UnityEngine.Object.FindObjectsOfType<CheatListener>()));
			// Holding the back-quote key for one frame opens the cheat window.
			Input.SetKey(KeyCode.BackQuote, true);
			Engine.Frame();
			Assert.True(Showing("UICheat"));
		}
	}
}
