/*
 * Checks how Player loads, merges and uploads its save, and how inbox notifications are listed,
 * claimed and deleted, against the server's game data, audit logs and notifications. Each test
 * starts from Verified for Min. Load waits for the load callback and asserts Success, so a test
 * can change the server's data and load again to see which side wins.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Altitude.Game;
using M3;
using PlatformServer;
using PRITANEX;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayerDataTests : Gates
	{
		static void Load(Player player)
		{
			Player.LoadResponse? response = null;
			player.Load(r => response = r);
			Until(() => response != null);
			Assert.Equal(Player.LoadResponse.Success, response);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheNewerSaveWins(bool localNewer)
		{
			Player player = Verified();
			Load(player);
			player.SetCoins(111);
			// lastSaveTime is set 60000 before or after the current timestamp, so the server save
			// is the older one exactly when localNewer. The local 111 coins or the server's 222
			// should then remain.
			Server.SetGameData(Min, "{\"coins\":222,\"lastSaveTime\":\"" + (Util.GetTimestamp() + (localNewer ? -60000 : 60000)) + "\"}");
			Load(player);
			Assert.Equal(localNewer ? 111 : 222, player.GetCoins());
		}

		/// <summary>
		/// The 300 coins earned while the tutorial was unseen are added to the server's 222, giving
		/// 522.
		/// </summary>
		[Theory]
		[InlineData("{\"coins\":222,\"lastSaveTime\":\"1\"}", 222 + 300)]
		[InlineData("{}", 300)]	// the server never saved: the local save is loaded, its coins once
		public void TutorialCoinsAddToTheServerSave(string serverSave, int coins)
		{
			Player player = Verified();
			player.SetHasSeenTutorial(false);
			Load(player);
			player.SetCoins(300);
			player.SetHasSeenTutorial(true);
			Server.SetGameData(Min, serverSave);
			Load(player);
			Assert.Equal(coins, player.GetCoins());
			Assert.False(player.GetIsTutorialLoaded());
		}

		[Fact]
		public void CachedSaveAndAuditLogReachTheServer()
		{
			Player player = Verified();
			Load(player);
			// The bad-session flag and the logged audit entry set up what SynchronizeIfCached must
			// push: coins 345 into the game data and the 145-coin entry into the audit logs. After
			// that the local audit data is empty.
			player.SetIsBadSession(true);
			player.SetCoins(345);
			Game.GetAuditMgr().Log(145, 345, AuditItemCode.Coin, AuditEventCode.CurrencyAttachment);
			bool? ok = null;
			player.SynchronizeIfCached(r => ok = r);
			Until(() => ok != null);
			Assert.True(ok);
			Assert.Equal(345, (int)JsonNode.Parse(Server.GetGameData(Min))["coins"]);
			Assert.Equal(145, (int)JsonNode.Parse(Assert.Single(Server.GetAuditLogs(Min)))[0]["amount"]);
			Assert.Null(Game.GetAuditMgr().GetData());
		}

		[Fact]
		public void FailedLoadReturnsToSplash()
		{
			Player player = Verified();
			Down();
			GameFlow.LoadPlayerData();
			Until(() => Application.loadedLevelName == "Splash");
			// A failed load replaces the Player instance as well as returning to Splash.
			Assert.NotSame(player, Player.GetInstance());
		}

		UIInboxMessage Inbox(Player player)
		{
			bool? ok = null;
			player.CheckForNotifications(r => ok = r);
			Until(() => ok == true);
			Game.GetUIMgr().Show("UIInbox");
			// Passing true includes rows on inactive objects.
			return Get<UIInbox>("UIInbox").messageContainer.GetComponentInChildren<UIInboxMessage>(true);
		}

		[Fact]
		public void InboxListsMailWithExpiryAndTheMenuAlertsIt()
		{
			Player player = Verified();
			Load(player);
			// An expiry 2 days 3.5 hours ahead is shown as "2d 3h", so the minutes are dropped.
			Server.AddNotification(Min, "announcement", "Hello", "News", expiresOn: DateTime.UtcNow.AddDays(2).AddHours(3).AddMinutes(30));
			player.CheckForNotifications(null);
			// Waits until the new mail clears HasSeenInbox. Opening the inbox sets it again.
			Until(() => !player.GetHasSeenInbox());
			Game.GetUIMgr().Show("UIMenu");
			Assert.True(Get<UIMenu>("UIMenu").inboxAlertObject.activeSelf);
			UIInboxMessage row = Inbox(player);
			Assert.Equal(new[] { "News", "Hello", "2d 3h" }, new[] { row.subjectText.text, row.messageText.text, row.expiryText.text });
			Assert.False(row.claimButton.gameObject.activeSelf);
			Assert.True(player.GetHasSeenInbox());
		}

		/// <summary>Taps claim or delete on the row that shows the message, as the player would, and waits until the row is gone.</summary>
		static void Tap(string message, bool claim)
		{
			UIInboxMessage row = Array.Find(Get<UIInbox>("UIInbox").messageContainer.GetComponentsInChildren<UIInboxMessage>(true), r => r.messageText.text == message);
			if (claim)
				row.OnClaimClick();
			else
				row.OnDeleteClick();
			// A destroyed row compares equal to null through Unity's overloaded ==, so this waits
			// until the tap has removed the row.
			Until(() => row == null);
		}

		[Fact]
		public void EachTapClaimsOrDeletesItsOwnMessage()
		{
			Player player = Verified();
			Load(player);
			int coins = Server.AddNotification(Min, "currency_reward", "Coins", attachmentCode: "coins", attachmentQuantity: 40);
			int gems = Server.AddNotification(Min, "currency_reward", "Gems", attachmentCode: "gems", attachmentQuantity: 3);
			int news = Server.AddNotification(Min, "announcement", "News");
			int hat = Server.AddNotification(Min, "item_reward", "Hat", attachmentCode: "acc_hat");
			Server.AddNotification(Min, "announcement", "Stays");
			int coinsBefore = player.GetCoins(), gemsBefore = player.GetGems();
			Inbox(player);
			Tap("Coins", true);
			Tap("News", false);
			Tap("Gems", true);
			Tap("Hat", true);
			Assert.True(player.OwnsStoreItem("acc_hat"));
			Assert.Equal((coinsBefore + 40, gemsBefore + 3), (player.GetCoins(), player.GetGems()));
			JsonArray audit = (JsonArray)JsonNode.Parse(Game.GetAuditMgr().GetData());
			// Only the currency claims are audited. The hat becomes an owned store item, and the
			// deleted News adds nothing.
			Assert.Equal(new[] { "Coin 40", "Gem 3" }, audit.Select(e => (string)e["item"] + " " + (int)e["amount"]));
			// Every tapped message, whether claimed or deleted, is reported read. Only "Stays"
			// remains in the player's list.
			Assert.Equal(new[] { coins, gems, news, hat }, Server.GetReadNotifications(Min));
			Assert.Equal("Stays", Assert.Single(player.GetNotifications()).message);
		}

		[Fact]
		public void InboxTutorialStartsOnce()
		{
			Verified();
			Server.SetSubscription(Min, SubscriptionState.Subscribed);
			Server.AddNotification(Min, "announcement", "News");
			for (int pass = 0; pass < 2; pass++)
			{
				// Hiding all windows first lets each pass see only what its own TutorialCheck
				// showed.
				Game.GetUIMgr().HideAllUI();
				GameFlow.TutorialCheck();
				Until(() => Showing("UIMenu"));
				Assert.Equal(pass == 0, Showing("UITutorialInbox"));
				if (pass == 0)
					Game.GetTutorialMgr().EndTutorial();
			}
			Assert.Equal(1, PlayerPrefs.GetInt(PrefsTypes.HasSeenInboxTutorial));
		}
	}
}
