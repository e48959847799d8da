// The tutorials of TutorialConfig, run by TutorialMgr on the objects the scenes would hold.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using M3;
using PRITANEX;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class TutorialTests : Host
	{
		const string Min = "9171234567";

		/// <summary>A tutorial window's group (hidden until its step shows it) holding the step's text.</summary>
		static void Group(GameObject window, string name)
		{
			Scenes.Build("Text", typeof(Text), true, Scenes.Build(name, typeof(Image), false, window.transform).transform);
		}

		static Transform Find(string path)
		{
			return GameObject.Find(path.Split('/')[0]).transform.Find(path.Substring(path.IndexOf('/') + 1));
		}

		static void Tap()
		{
			Input.SetMouse(Vector3.zero, true);
			Engine.Frame();
			Input.SetMouse(Vector3.zero, false);
			Engine.Frame();
		}

		/// <summary>A player past the control tutorial and the gates who has not opened the inbox enters the menu state.</summary>
		void Menu(bool windowParts)
		{
			Engine.RegisterScene("Menu", () =>
			{
				Scenes.Windows("UILoading", "UIMenu", "UIInbox");
				GameObject tutorial = Scenes.Window("UITutorialInbox");
				if (!windowParts)
					return;
				Group(tutorial, "Mail");
				Scenes.Build("InboxButton", typeof(Button), true, tutorial.transform);
				Group(tutorial, "Claim");
			});
			Match3Scene.Boot();
			Player player = Register(Min);
			player.SetHasSeenTutorial(true);
			Server.AddNotification(Min, "announcement", "News");
			bool mail = false;
			player.CheckForNotifications(ok => mail = ok);
			Wait(() => mail);
			player.gatesChecked = true;
			player.UpdateLastSubcheckTime();
			Game.GetGameStateMgr().SetNextState("Menu");
			Until(() => Showing("UITutorialInbox"));
			Assert.True(Showing("UIMenu"));
		}

		static bool Active(string path)
		{
			return Showing(path.Split('/')[0]) && Find(path)?.gameObject.activeSelf == true;
		}

		/// <summary>
		/// The Match3 scene with the control tutorial's window (its overlay, groups, pointer and the rect the overlay
		/// opens on) and a Menu scene with the store and the window's second half; a new player's menu.
		/// </summary>
		static UIMenu Control()
		{
			Engine.RegisterScene("Match3", () =>
			{
				Match3Scene.Build();
				GameObject window = Scenes.Window("UITutorialControl");
				Scenes.Build("Overlay", typeof(SlicedOverlay), true, window.transform);
				Scenes.Build("SwipeArea", typeof(Image), true, window.transform).GetComponent<RectTransform>().offsetMin = new Vector2(10, 20);
				Group(window, "Welcome");
				Group(window, "Swipe");
				Scenes.Build("Pointer", typeof(Image), true, window.transform.Find("Swipe"));
				Group(window, "Clock");
			});
			Engine.RegisterScene("Menu", () =>
			{
				Scenes.Windows("UILoading", "UIMenu", "UISubscribeGate", "UISubCheckFail");
				UIStore store = Scenes.Window("UIStore").GetComponent<UIStore>();
				GameObject assets = new GameObject("Assets");
				assets.SetActive(false);
				store.storeItemPrefab = Scenes.Build("StoreItem", typeof(UIStoreItem), true, assets.transform);
				store.defaultStoreCategory = "tops";
				Group(Scenes.Window("UITutorialControl"), "Buy");
			});
			Match3Scene.Boot();
			Application.LoadLevel("Menu");
			Engine.Frame();
			GameFlow.TutorialCheck();
			Engine.Frame();
			return Get<UIMenu>("UIMenu");
		}

		/// <summary>The menu's tutorial play, through the welcome, to the guided swipe.</summary>
		static GemGrid ToSwipe(UIMenu menu)
		{
			menu.OnTutorialPlayClick("Match3");
			Until(() => Active("UITutorialControl/Welcome") && !Match3Scene.Grid.GetIsBusy());
			GemGrid grid = Match3Scene.Grid;
			Assert.False(grid.timeTracker.enabled || grid.gemPicker.enabled || grid.hintsEnabled);
			Tap();
			Until(() => Active("UITutorialControl/Swipe"));
			return grid;
		}

		static UIStoreItem Item(UIStore store, string id)
		{
			store.LoadStoreCategory(StoreConfig.GetInstance().GetItem(id).categoryID);
			return store.scrollRect.content.GetComponentsInChildren<UIStoreItem>().First(v => v.storeItem.id == id);
		}

		[Fact]
		public void ControlTutorialRunsFromTheFixedBoardToTheSubscriptionCheck()
		{
			UIMenu menu = Control();
			Player player = Register(Min);
			GemGrid grid = ToSwipe(menu);
			SlicedOverlay overlay = Object.FindObjectOfType<SlicedOverlay>();
			Assert.Equal(new Vector2(10, 20), overlay.sliceCenter.offsetMin);
			Bounce pointer = Find("UITutorialControl/Swipe/Pointer").GetComponent<Bounce>();
			Assert.Equal((grid.GridToWorldPosition(3, 4), grid.GridToWorldPosition(3, 3)), (pointer.positionA, pointer.positionB));
			Match3Scene.Drag(3, 4, 3, 3);
			Until(() => Active("UITutorialControl/Clock") && !grid.GetIsBusy());
			// The swipe cleared the line the design sets up, with the box on it.
			Assert.Equal(1, grid.GetMysteryBoxesCollected());
			Assert.False(overlay.gameObject.activeSelf || grid.gemPicker.enabled || Active("UITutorialControl/Swipe"));
			Tap();
			Until(() => grid.timeTracker.enabled);
			Assert.True(grid.gemPicker.enabled && grid.hintsEnabled);
			Engine.Skip(grid.timeTracker.GetRemainingTime());
			Until(() => grid.timeUp.gameObject.activeSelf);
			grid.timeUp.gameObject.SendMessage("OnAnimationComplete");
			Until(() => Showing("UIMysteryBox"));
			// The box opens, waits and pays the tutorial reward while the round end waits; a tap then goes on.
			int coins = player.GetCoins();
			Get<UIMysteryBox>("UIMysteryBox").OnMysteryBoxOpened();
			Wait(() => Showing("UIMysteryBoxResult"));
			Assert.Equal(coins + 50, player.GetCoins());
			JsonNode audit = JsonNode.Parse(Game.GetAuditMgr().GetData()).AsArray().Last();
			Assert.Equal(("Coin", "MysteryBoxReward", 50), ((string)audit["item"], (string)audit["event"], (int)audit["amount"]));
			Engine.Skip(8);
			Engine.Frame();
			Tap();
			Wait(() => Active("UITutorialControl/Buy"));
			Assert.True(Showing("UIStore"));
			UIStore store = Get<UIStore>("UIStore");
			// Only the item the step names can be bought.
			coins = player.GetCoins();
			Item(store, "acc_hat").OnBuyClicked();
			Assert.Equal(coins, player.GetCoins());
			Item(store, "top_tee").OnBuyClicked();
			Until(() => Showing("UISubscribeGate"));
			Assert.Equal(coins - 50, player.GetCoins());
			Assert.True(player.IsStoreItemEquipped("top_tee") && !player.OwnsStoreItem("acc_hat"));
			Assert.False(Game.GetTutorialMgr().IsTutorialShowing() || Showing("UITutorialControl") || Showing("UIStore"));
			Assert.Contains(Server.Requests, r => r.Path == "/player/" + Min + "/is_subbed/");
		}

		[Fact]
		public void SwipeElsewhereDoesNothingWhileTheCellIsLocked()
		{
			GemGrid grid = ToSwipe(Control());
			// Unlocked, this swap would line up three Yellows in row 5.
			Gem gem = grid.GetGem(7, 6);
			Match3Scene.Drag(7, 6, 7, 5);
			Engine.RunFrames(30);
			Assert.Same(gem, grid.GetGem(7, 6));
			Assert.True(Active("UITutorialControl/Swipe"));
			Assert.Equal(0, grid.scoreTracker.GetScore());
		}

		[Fact]
		public void InboxTutorialRunsFromTheMenuToItsEnd()
		{
			Menu(true);
			Assert.StartsWith("You have mail", Find("UITutorialInbox/Mail/Text").GetComponent<Text>().text);
			Find("UITutorialInbox/InboxButton").GetComponent<Button>().onClick.Invoke();
			Until(() => Find("UITutorialInbox/Claim").gameObject.activeSelf);
			Assert.True(Showing("UIInbox") && Player.GetInstance().GetHasSeenInbox());
			Assert.False(Find("UITutorialInbox/Mail").gameObject.activeSelf);
			Tap();
			Assert.False(Game.GetTutorialMgr().IsTutorialShowing() || Showing("UITutorialInbox"));
			Assert.True(Showing("UIInbox"));
		}

		/// <summary>S skips a step: through the step's own button when the window has it, straight on when it is missing.</summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SkipGoesOnWithOrWithoutTheStepsSceneObject(bool windowParts)
		{
			Menu(windowParts);
			int clicks = 0;
			if (windowParts)
				Find("UITutorialInbox/InboxButton").GetComponent<Button>().onClick.AddListener(() => clicks++);
			Engine.RunFrames(3);
			Assert.False(Showing("UIInbox"));
			Input.SetKey(KeyCode.S, true);
			Until(() => Showing("UIInbox"));
			Assert.Equal(windowParts ? 1 : 0, clicks);
		}
	}
}
