using System;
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
			Server.SetGameData(Min, "{\"coins\":222,\"lastSaveTime\":\"" + (Util.GetTimestamp() + (localNewer ? -60000 : 60000)) + "\"}");
			Load(player);
			Assert.Equal(localNewer ? 111 : 222, player.GetCoins());
		}

		[Fact]
		public void TutorialCoinsAddToTheServerSave()
		{
			Player player = Verified();
			player.SetHasSeenTutorial(false);
			Load(player);
			player.SetCoins(300);
			player.SetHasSeenTutorial(true);
			Server.SetGameData(Min, "{\"coins\":222,\"lastSaveTime\":\"1\"}");
			Load(player);
			Assert.Equal(222 + 300, player.GetCoins());
			Assert.False(player.GetIsTutorialLoaded());
		}

		[Fact]
		public void CachedSaveAndAuditLogReachTheServer()
		{
			Player player = Verified();
			Load(player);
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
			Assert.NotSame(player, Player.GetInstance());
		}

		UIInboxMessage Inbox(Player player)
		{
			bool? ok = null;
			player.CheckForNotifications(r => ok = r);
			Until(() => ok == true);
			Game.GetUIMgr().Show("UIInbox");
			return Get<UIInbox>("UIInbox").messageContainer.GetComponentInChildren<UIInboxMessage>(true);
		}

		[Fact]
		public void InboxListsMailWithExpiryAndTheMenuAlertsIt()
		{
			Player player = Verified();
			Load(player);
			Server.AddNotification(Min, "announcement", "Hello", "News", expiresOn: DateTime.UtcNow.AddDays(2).AddHours(3).AddMinutes(30));
			player.CheckForNotifications(null);
			Until(() => !player.GetHasSeenInbox());
			Game.GetUIMgr().Show("UIMenu");
			Assert.True(Get<UIMenu>("UIMenu").inboxAlertObject.activeSelf);
			UIInboxMessage row = Inbox(player);
			Assert.Equal(new[] { "News", "Hello", "2d 3h" }, new[] { row.subjectText.text, row.messageText.text, row.expiryText.text });
			Assert.False(row.claimButton.gameObject.activeSelf);
			Assert.True(player.GetHasSeenInbox());
		}

		[Theory]
		[InlineData("coins", true)]
		[InlineData("gems", true)]
		[InlineData("coins", false)]
		public void ClaimAddsAndAuditsDeleteOnlyRemoves(string code, bool claim)
		{
			Player player = Verified();
			Load(player);
			int id = Server.AddNotification(Min, "currency_reward", "Gift", attachmentCode: code, attachmentQuantity: 25);
			Func<int> balance = code == "coins" ? player.GetCoins : player.GetGems;
			int before = balance();
			UIInboxMessage row = Inbox(player);
			if (claim)
				row.OnClaimClick();
			else
				row.OnDeleteClick();
			Until(() => row == null);
			Assert.Equal(before + (claim ? 25 : 0), balance());
			string audit = Game.GetAuditMgr().GetData();
			if (claim)
				Assert.Equal((code == "coins" ? "Coin" : "Gem", 25), ((string)JsonNode.Parse(audit)[0]["item"], (int)JsonNode.Parse(audit)[0]["amount"]));
			else
				Assert.Null(audit);
			Assert.Equal(new[] { id }, Server.GetReadNotifications(Min));
			Assert.Empty(player.GetNotifications());
		}

		[Fact]
		public void InboxTutorialStartsOnce()
		{
			Verified();
			Server.SetSubscription(Min, SubscriptionState.Subscribed);
			Server.AddNotification(Min, "announcement", "News");
			for (int pass = 0; pass < 2; pass++)
			{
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
