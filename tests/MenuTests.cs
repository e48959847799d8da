/*
 * Builds the Menu scene with its windows, plus a Match3 scene holding only the round's windows,
 * then drives the menu, boost selector, energy refill, energy timer, pause and settings windows
 * through their handlers. Open registers both scenes and creates the Game and platform objects
 * before loading Menu. NewPlayer reaches the menu from default data, and Subscriber reaches it
 * from a save the server holds for a subscribed, verified player. Audits turns the audit manager's
 * JSON into "item event amount balance" strings, so spending and regeneration can be compared in
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Altitude.Game;
using M3;
using PRITANEX;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests : Host
	{
		const string Min = "9171234567";

		/// <summary>A round left from the pause menu stays paused until the next round: the tracker is shared with later tests.</summary>
		public override void Dispose()
		{
			PauseTracker.Resume();
			base.Dispose();
		}

		/// <summary>The Game and platform objects the Splash scene keeps, then the Menu scene; Match3 holds the round's windows.</summary>
		static void Open()
		{
			Engine.RegisterScene("Menu", () =>
			{
				Scenes.Windows("UILoading", "UIMenu", "UIBoostSelector", "UIEnergyRefill", "UIInsufficientFunds", "UIInsufficientGems", "UISettings", "UIExit");
				Scenes.Build("VersionText", typeof(VersionText));
				Scenes.Build("EnergyTimerBar", typeof(EnergyTimerBar));
			});
			Engine.RegisterScene("Match3", () => Scenes.Windows("UILoading", "UIHud", "UIPause", "UIConfirmExit"));
			new GameObject("Game", typeof(Game));
			new GameObject("AltitudePlatformMgr", typeof(AltitudePlatformMgr));
			Application.LoadLevel("Menu");
			Engine.Frame();
		}

		/// <summary>A new player: the game's tutorial check loads the defaults and shows the menu.</summary>
		static UIMenu NewPlayer()
		{
			Open();
			GameFlow.TutorialCheck();
			Engine.Frame();
			return Get<UIMenu>("UIMenu");
		}

		/// <summary>A verified player the stand-in has subscribed, past the tutorial: the subscription check loads the server's save and shows the menu.</summary>
		UIMenu Subscriber(string save = null)
		{
			Open();
			Player player = Register(Min);
			Server.SetSubscription(Min, PlatformServer.SubscriptionState.Subscribed);
			Server.SetGameData(Min, save);
			player.SetIsValidated(true);
			player.SetHasSeenTutorial(true);
			player.SetHasSeenInboxTutorial(true);
			GameFlow.TutorialCheck();
			Until(() => Showing("UIMenu"));
			// Runs one more frame after the menu appears, before the tests read its fields.
			Engine.Frame();
			return Get<UIMenu>("UIMenu");
		}

		static List<string> Audits()
		{
			// When nothing has been logged, GetData may return null. "[]" turns that into an empty
			// list, which the refill tests assert.
			List<object> entries = (List<object>)Json.Deserialize(Game.GetAuditMgr().GetData() ?? "[]");
			return entries.Cast<Dictionary<string, object>>().Select(e => e["item"] + " " + e["event"] + " " + e["amount"] + " " + e["balance"]).ToList();
		}

		[Fact]
		public void MenuShowsEnergyHighScoreNewMailAndVersion()
		{
			// The notification is added before the menu loads, so the inbox alert is expected to
			// be lit as soon as the menu shows.
			Server.AddNotification(Min, "announcement", "Hello");
			UIMenu menu = Subscriber("{\"energy\":3,\"highScore\":1200,\"lastSaveTime\":\"1\"}");
			Assert.Equal("3", menu.energyText.text);
			Assert.Equal("1200", menu.highScoreText.text);
			Assert.True(menu.highScoreObject.activeSelf && menu.inboxAlertObject.activeSelf && menu.normalObject.activeSelf);
			Assert.False(menu.tutorialObject.activeSelf);
			Assert.Equal("ver " + BundleInfo.Version, Get<VersionText>("VersionText").text.text);
			menu.OnPlayClick();
			Assert.True(Showing("UIBoostSelector"));
		}

		[Fact]
		public void NewPlayerSeesNoScorePanelAndPlaysTheTutorialWithoutBoosts()
		{
			UIMenu menu = NewPlayer();
			Assert.True(menu.tutorialObject.activeSelf);
			Assert.False(menu.normalObject.activeSelf || menu.highScoreObject.activeSelf || menu.inboxAlertObject.activeSelf);
			menu.OnTutorialPlayClick("Match3");
			Until(() => Showing("UIHud"));
			Assert.Equal("Match3", Application.loadedLevelName);
			Assert.Equal(BoostType.None, BoostsSelected.GetCurrent().boostsMask);
		}

		[Fact]
		public void BoostsGoChargesCoinsAndEnergyAndEntersMatch3()
		{
			NewPlayer().OnPlayClick();
			Player player = Player.GetInstance();
			player.SetHasSeenTutorial(true);
			UIBoostSelector boosts = Get<UIBoostSelector>("UIBoostSelector");
			boosts.powerUpToggle = null;	// a scene may leave a boost out
			Engine.Frame();
			Assert.Equal(BoostConfig.GetCost(BoostType.Powerup).ToString(), boosts.powerUpCostText.text);
			boosts.shuffleToggle.isOn = true;
			boosts.extraTimeToggle.isOn = true;
			Engine.RunFrames(60);
			// A new player starts with 200 coins: the audit below shows 125 spent on shuffle and
			// extra time, leaving 75.
			Assert.Equal("75", boosts.coinsText.text);
			boosts.OnGoClick("Match3");
			Until(() => Showing("UIHud"));
			// Entering the round costs one energy point, taking energy from 5 to 4.
			Assert.Equal(new[] { 75, 4 }, new[] { player.GetCoins(), player.GetEnergy() });
			Assert.Equal(new[] { "Coin BoostPurchase -125 75", "Energy GameCost -1 4" }, Audits());
			Assert.Equal(BoostType.Shuffle | BoostType.ExtraTime, BoostsSelected.GetCurrent().boostsMask);
		}

		[Fact]
		public void BoostBeyondTheCoinsLeftUnchecksUntilAnotherIsDropped()
		{
			NewPlayer().OnPlayClick();
			Engine.Frame();
			UIBoostSelector boosts = Get<UIBoostSelector>("UIBoostSelector");
			boosts.shuffleToggle.isOn = true;
			boosts.extraTimeToggle.isOn = true;
			boosts.powerUpToggle.isOn = true;
			// With shuffle and extra time already on, power-up would cost more than the 200 coins,
			// so the toggle springs back off and the insufficient-funds window opens. Dropping
			// extra time frees enough, and Go then leaves 50 coins.
			Assert.False(boosts.powerUpToggle.isOn);
			Assert.True(Showing("UIInsufficientFunds"));
			boosts.extraTimeToggle.isOn = false;
			boosts.powerUpToggle.isOn = true;
			Assert.True(boosts.powerUpToggle.isOn);
			boosts.OnGoClick("Match3");
			Assert.Equal(50, Player.GetInstance().GetCoins());
		}

		[Fact]
		public void OutOfEnergyPlayOpensTheRefillAndGemsFillIt()
		{
			UIMenu menu = NewPlayer();
			Player player = Player.GetInstance();
			player.SetEnergy(0);
			menu.OnPlayClick();
			Engine.Frame();
			UIEnergyRefill refill = Get<UIEnergyRefill>("UIEnergyRefill");
			Assert.True(Showing("UIEnergyRefill"));
			// 0.0833… hours is one twelfth of an hour, the 300-second period that the energy timer
			// test steps through.
			Assert.Equal("refills every 0.08333333333333333 hours", refill.minuteRefillRateText.text);
			refill.OnRefillClick();
			// The refill takes 5 of the new player's 10 gems and fills energy from 0 to its
			// maximum of 5. The audit lists the gem charge before the energy gain.
			Assert.Equal(new[] { 5, 5 }, new[] { player.GetEnergy(), player.GetGems() });
			Assert.Equal(new[] { "Gem EnergyRefill -5 5", "Energy EnergyRefill 5 5" }, Audits());
			Assert.Equal("5", menu.energyText.text);
			Assert.True(refill.energyFull.gameObject.activeSelf);
		}

		[Theory]
		[InlineData(4, 1, true)]
		[InlineData(10, 5, false)]
		public void RefillWithTooFewGemsOrFullEnergyChargesNothing(int gems, int energy, bool insufficient)
		{
			NewPlayer();
			Player player = Player.GetInstance();
			player.SetGems(gems);
			player.SetEnergy(energy);
			Get<UIEnergyRefill>("UIEnergyRefill").OnRefillClick();
			// Four gems is one short of the refill price. With energy already at 5, the click is
			// refused without the insufficient-gems window. In both cases nothing is charged or
			// audited.
			Assert.Equal(insufficient, Showing("UIInsufficientGems"));
			Assert.Equal(new[] { energy, gems }, new[] { player.GetEnergy(), player.GetGems() });
			Assert.Empty(Audits());
		}

		[Fact]
		public void EnergyComesBackOnePointPerPeriodAndTheBarCountsDown()
		{
			Subscriber();
			Player player = Player.GetInstance();
			player.SetEnergy(3);
			EnergyTimerBar bar = Get<EnergyTimerBar>("EnergyTimerBar");
			// 239.5 s into the 300 s period leaves 60.5 s, shown as "1:00". The further 61 s
			// crosses the period and adds one point.
			Engine.Skip(239.5f);
			Engine.Frame();
			Assert.Equal("+1 energy in 1:00", bar.timerText.text);
			Engine.Skip(61);
			Engine.Frame();
			Assert.Equal(4, player.GetEnergy());
			// Two periods are due, but energy stops at its maximum of 5: one point is gained and audited.
			Engine.Skip(650);
			Engine.RunFrames(2);
			// At full energy the timer text and bar are hidden, and a further 300 s adds nothing.
			Assert.False(bar.timerText.enabled || bar.barImage.enabled);
			Engine.Skip(300);
			Engine.Frame();
			Assert.Equal(5, player.GetEnergy());
			Assert.Equal(new[] { "Energy EnergyRegen 1 4", "Energy EnergyRegen 1 5" }, Audits());
		}

		[Fact]
		public void PauseStopsTheClockAndConfirmedExitReturnsToTheMenu()
		{
			Subscriber().OnPlayClick();
			Engine.Frame();
			Get<UIBoostSelector>("UIBoostSelector").OnGoClick("Match3");
			Until(() => Showing("UIHud"));
			UIHud hud = Get<UIHud>("UIHud");
			hud.OnPauseClicked();
			Assert.True(Showing("UIPause"));
			float left = hud.timeTracker.GetRemainingTime();
			// While paused, five seconds of clock and two frames leave the remaining time
			// unchanged. After Continue, the same step takes at least 5 s off.
			Engine.Skip(5);
			Engine.RunFrames(2);
			Assert.Equal(left, hud.timeTracker.GetRemainingTime());
			UIPause pause = Get<UIPause>("UIPause");
			pause.OnContinueClick();
			Assert.False(Showing("UIPause"));
			Engine.Skip(5);
			Engine.RunFrames(2);
			Assert.True(hud.timeTracker.GetRemainingTime() <= left - 5);
			hud.OnPauseClicked();
			pause.OnMainMenuClick();
			// Confirming the exit loads Menu again. The exit window's handler then requests quit.
			Get<UIConfirmExit>("UIConfirmExit").OnYesClick();
			Until(() => Showing("UIMenu"));
			Assert.Equal("Menu", Application.loadedLevelName);
			Get<UIExit>("UIExit").OnExitClick();
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void SettingsMuteThroughAudioAndShowTheKeptStateAfterARestart()
		{
			Open();
			UISettings settings = Settings();
			Assert.True(settings.musicToggle.isOn && settings.sfxToggle.isOn);
			settings.musicToggle.isOn = false;
			// Restart keeps PlayerPrefs, so the music mute written by the toggle must survive and
			// show on the rebuilt settings window.
			Restart();
			Open();
			settings = Settings();
			Assert.False(settings.musicToggle.isOn);
			Assert.True(settings.sfxToggle.isOn);
			settings.sfxToggle.isOn = false;
			// Both mutes are stored as 1 in PlayerPrefs.
			Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt(PrefsTypes.BGMusicMute), PlayerPrefs.GetInt(PrefsTypes.SFXMute) });
		}
	}
}
