/*
 * Drives the subscription gates from the splash through GameFlow.TutorialCheck to the window each
 * server answer selects. Gates builds the scenes and a registered player past the tutorial. Each
 * test then configures Server for Min, triggers the check, waits with Until for the expected
 * window, and asserts on player state and the requests Server recorded.
 */
using System.Linq;
using M3;
using PlatformServer;
using PRITANEX;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The Splash and a Menu scene with the gate, inbox and tutorial windows; a player the stand-in verified.</summary>
	public abstract class Gates : Host
	{
		/// <summary>
		/// Every Server setting and registration is keyed by this MIN, so all of them must use the
		/// same value.
		/// </summary>
		protected const string Min = "9171234567";

		protected static void Menu()
		{
			Engine.RegisterScene("Splash", Scenes.BuildSplash);
			Engine.RegisterScene("Menu", () =>
			{
				// The menu gets the inbox, inbox tutorial and redeem-success windows on top of the
				// standard ones, plus an inactive message row that the inbox uses as its prefab.
				Scenes.Windows(Scenes.MenuWindows.Concat(new[] { "UIInbox", "UITutorialInbox", "UIRedeemSuccess" }).ToArray());
				GameObject row = Scenes.Build("UIInboxMessage", typeof(UIInboxMessage), false);
				// The format takes days first, then hours.
				row.GetComponent<UIInboxMessage>().expiryTextFormat = "{0}d {1}h";
				Get<UIInbox>("UIInbox").inboxMessagePrefab = row;
			});
			PlaySplash();
			// Returns only once the register gate shows, so callers start at the gate with no
			// session.
			Until(() => Showing("UIRegisterGate"));
		}

		/// <summary>A player past the tutorial, holding a session the stand-in issued.</summary>
		protected Player Verified()
		{
			Menu();
			Player player = Register(Min);
			// A seen tutorial sends TutorialCheck to the subscription check; a new player goes to
			// the tutorial menu instead, as the first test asserts.
			player.SetHasSeenTutorial(true);
			return player;
		}

		protected static void Down()
		{
			// Points platform requests at a local port that the down case of
			// SessionNotIssuedOrServerDown treats as an unreachable server.
			AltitudePlatformMgr.Instance.altitudeURL = "http://127.0.0.1:9";
		}
	}

	public class SubscriptionTests : Gates
	{
		[Fact]
		public void NewPlayerGoesToTheTutorialMenuWithDefaults()
		{
			Menu();
			GameFlow.TutorialCheck();
			Engine.Frame();
			Player player = Player.GetInstance();
			Assert.True(Showing("UIMenu") && Get<UIMenu>("UIMenu").tutorialObject.activeSelf);
			Assert.Equal(new[] { PlayerConfig.StartingCoins, PlayerConfig.StartingGems, PlayerConfig.StartingEnergy }, new[] { player.GetCoins(), player.GetGems(), player.GetEnergy() });
			// A player who has not done the tutorial never triggers the is_subbed request.
			Assert.DoesNotContain(Server.Requests, r => r.Path.Contains("is_subbed"));
		}

		[Theory]
		[InlineData(SubscriptionState.TrialStart, "UITrialGate")]
		[InlineData(SubscriptionState.TrialOngoing, "UITrialOnGoing")]
		public void TrialGateLoadsDataAndNotificationsThenMenu(SubscriptionState state, string window)
		{
			Player player = Verified();
			Server.SetSubscription(Min, state);
			// The saved data carries 222 coins and a save time later than the current timestamp;
			// the coin assertion below shows this data was loaded.
			Server.SetGameData(Min, "{\"coins\":222,\"lastSaveTime\":\"" + (Altitude.Game.Util.GetTimestamp() + 60000) + "\"}");
			GameFlow.TutorialCheck();
			Until(() => Showing(window));
			Get<UITrialGate>(window).OnOkClick();
			Until(() => Showing("UIMenu"));
			Assert.True(player.GetIsLoaded() && player.gatesChecked);
			Assert.Equal(222, player.GetCoins());
			Assert.Contains(Server.Requests, r => r.Path.EndsWith("/notifs/"));
		}

		[Theory]
		[InlineData(SubscriptionState.Subscribed, null, "UIMenu")]
		[InlineData(SubscriptionState.None, null, "UISubscribeGate")]
		[InlineData(SubscriptionState.TrialExpired, "globe", "UISubscribeGateInApp")]
		[InlineData(SubscriptionState.TrialOngoing, null, "UITrialOnGoing")]
		[InlineData(SubscriptionState.PerkActive, null, "UIFreeAccess")]
		[InlineData(SubscriptionState.UnderPromo, null, "UIPromoOnGoing")]
		[InlineData(SubscriptionState.InsufficientLoad, null, "UIInsufficientLoad")]
		public void EachServerAnswerLeadsToItsWindow(SubscriptionState state, string carrier, string window)
		{
			Verified();
			Server.SetSubscription(Min, state);
			if (carrier != null)
				Server.SetCarrier(Min, carrier);
			GameFlow.TutorialCheck();
			Until(() => Showing(window));
			// The extra frames check that the loading window stays hidden after the gate appears.
			Engine.RunFrames(5);
			Assert.False(Showing("UILoading"));
		}

		[Theory]
		[InlineData(false, "UIRegisterGate")]
		[InlineData(true, "UISubCheckFail")]
		public void SessionNotIssuedOrServerDown(bool down, string window)
		{
			Menu();
			Player.GetInstance().SetMIN(Min);
			Player.GetInstance().SetHasSeenTutorial(true);
			PlayerPrefs.SetString(PlatformPrefsTypes.SessionID, "never-issued");
			if (down)
				Down();
			Game.GetUIMgr().HideAllUI();
			GameFlow.TutorialCheck();
			Until(() => Showing(window));
			// If the server rejects the session, the stored ID is cleared and the register gate
			// returns; if the server is unreachable, the ID is kept and UISubCheckFail shows.
			Assert.Equal(down, PlayerPrefs.HasKey(PlatformPrefsTypes.SessionID));
		}

		UISubscribeGate Gate(string carrier = "smart")
		{
			Verified();
			Server.SetCarrier(Min, carrier);
			GameFlow.TutorialCheck();
			// The globe carrier gets the in-app variant of the gate.
			string name = carrier == "globe" ? "UISubscribeGateInApp" : "UISubscribeGate";
			Until(() => Showing(name));
			return Get<UISubscribeGate>(name);
		}

		[Fact]
		public void CheckAgainGoesOnOnceSubscribed()
		{
			UISubscribeGate gate = Gate();
			Server.SetSubscription(Min, SubscriptionState.Subscribed);
			gate.OnCheckClick();
			Until(() => Showing("UIMenu"));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void RedeemCode(bool known)
		{
			UISubscribeGate gate = Gate();
			if (known)
				Server.AddRedeemCode("PROMO7");
			gate.redeemCodeField.text = "PROMO7";
			gate.OnCodeRedeem();
			Until(() => !Showing("UILoading"));
			Assert.Equal(known, Showing("UIRedeemSuccess"));
			// An unknown code leaves "Invalid code" in the error text and the subscription at
			// None.
			Assert.Equal(known ? "" : "Invalid code", gate.errorText.text);
			Assert.Equal(known ? SubscriptionState.Redeemer : SubscriptionState.None, Server.GetSubscription(Min));
		}

		[Theory]
		[InlineData(false, "UIInAppSubFail")]
		[InlineData(true, "UIMenu")]
		public void InAppSubscription(bool paid, string window)
		{
			UISubscribeGate gate = Gate("globe");
			if (paid)
				Server.SetPaid(Min);
			gate.OnInAppSub();
			Until(() => Showing(window));
			// The gates count as checked only after a paid in-app subscription.
			Assert.Equal(paid, Player.GetInstance().gatesChecked);
		}
	}
}
