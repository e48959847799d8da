// The store and doll, and the store's photo share, on a Menu scene holding the store as the scene would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Altitude.Game;
using M3;
using PRITANEX;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class StoreTests : Host
	{
		/// <summary>
		/// Identifier registered on the server in the tests that need the store's sync to succeed.
		/// </summary>
		const string Min = "09171234567";
		/// <summary>
		/// Set by the Menu scene builder in Open each time the scene loads.
		/// </summary>
		UIStore store;
		UIStoreConfirmExit confirm;
		DollCustomizer menuDoll;
		Player player;
		/// <summary>
		/// Counts OnItemBought events.
		/// </summary>
		int bought;

		/// <summary>
		/// Gives the doll one Image child per configured part, named after the part, which Shows
		/// later finds by name.
		/// </summary>
		static DollCustomizer Doll(DollCustomizer doll)
		{
			foreach (DollPart part in DollConfig.GetInstance().parts)
				Scenes.Build(part.name, typeof(Image), true, doll.transform);
			return doll;
		}

		static InfoClip Clip(string name)
		{
			// Named so that played sounds can be checked by clip name.
			return new InfoClip { clip = new AudioClip { name = name } };
		}

		/// <summary>Loads a Menu scene with the store's windows, shows the menu, then the store (as the menu's store button does).</summary>
		void Open()
		{
			// Names each option's sprite after its id without the first four characters; Shows
			// reads these names back.
			foreach (DollPartOption o in DollConfig.GetInstance().options)
				o.sprite = new Sprite { name = o.id.Substring(4) };
			// An empty Splash scene, so a lost connection during the back sync has a scene to
			// load.
			Engine.RegisterScene("Splash", () => { });
			Engine.RegisterScene("Menu", () =>
			{
				new GameObject("Game", typeof(PRITANEX.Game));
				new GameObject("AltitudePlatformMgr", typeof(AltitudePlatformMgr));
				Scenes.Windows("UILoading", "UIInsufficientFunds", "UIFBShareSuccess", "UIFBShareFail");
				menuDoll = Doll(Scenes.Window("UIMenu").GetComponent<UIMenu>().dollCustomizer);
				store = Scenes.Window("UIStore").GetComponent<UIStore>();
				confirm = Scenes.Window("UIStoreConfirmExit").GetComponent<UIStoreConfirmExit>();
				(confirm.dollCustomizer, confirm.purchaseSFX) = (Doll(store.dollCustomizer), Clip("ConfirmSFX"));
				// A prefab asset: active itself, but not live in the scene.
				GameObject assets = new GameObject("Assets");
				assets.SetActive(false);
				// The item prefab is built under the inactive parent.
				store.storeItemPrefab = Scenes.Build("StoreItem", typeof(UIStoreItem), true, assets.transform);
				(store.defaultStoreCategory, store.storeBgmKey, store.menuBgmKey) = ("tops", "StoreBGM", "MenuBGM");
				(store.purchaseSFX, store.purchaseVOs) = (Clip("BuySFX"), new[] { Clip("BuyVO") });
				// One toggle per category, named by the category id so Item can find it. Its
				// private onToggle event is reached by reflection and wired to LoadStoreCategory.
				foreach (StoreCategory c in StoreConfig.GetInstance().categories)
				{
					GameObject t = Scenes.Build(c.id, typeof(Toggle), true, store.transform);
					UIStoreToggle toggle = t.AddComponent<UIStoreToggle>();
					toggle.storeCategoryID = c.id;
					((StringUnityEvent)typeof(UIStoreToggle).GetField("onToggle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(toggle)).AddListener(store.LoadStoreCategory);
				}
			});
			player = Player.GetInstance();
			// The save is loaded without a callback.
			player.Load(null);
			Application.LoadLevel("Menu");
			// One frame lets the scene builder run, filling store and confirm before this method
			// subscribes to them.
			Engine.Frame();
			store.OnItemBought += () => bought++;
			// The menu is shown before the store.
			Game.GetUIMgr().Show("UIMenu");
			Game.GetUIMgr().Show("UIStore");
			Engine.Frame();
		}

		/// <summary>Switches to the item's category with its toggle and returns the item's view.</summary>
		UIStoreItem Item(string id)
		{
			Toggle t = GameObject.Find(StoreConfig.GetInstance().GetItem(id).categoryID).GetComponent<Toggle>();
			// Turning the toggle off and then on makes it fire even when its category is already
			// showing, so the list reloads.
			t.isOn = false;
			t.isOn = true;
			// First throws if the item is not listed in that category.
			return store.scrollRect.content.GetComponentsInChildren<UIStoreItem>().First(v => v.storeItem.id == id);
		}

		string[] Listed()
		{
			return store.scrollRect.content.GetComponentsInChildren<UIStoreItem>().Select(v => v.storeItem.id).ToArray();
		}

		/// <summary>The item each doll part shows (null: the part is hidden), in part order.</summary>
		static string[] Shows(DollCustomizer doll)
		{
			// Each part's image gives its sprite name, or null when the image is inactive.
			return DollConfig.GetInstance().parts.Select(p => doll.transform.Find(p.name).GetComponent<Image>())
				.Select(i => i.gameObject.activeSelf ? i.sprite.name : null).ToArray();
		}

		string[] Worn()
		{
			// Null where no item is equipped on a part.
			return DollConfig.GetInstance().parts.Select(p => player.GetEquippedStoreItem(p.enumID)).ToArray();
		}

		static AudioSource[] Audio()
		{
			// The tests read source 0 for the sound effects played and source 1 for the music
			// clip.
			return GameObject.Find("[AudioMgr]").GetComponents<AudioSource>();
		}

		static List<Dictionary<string, object>> Audits(string json)
		{
			// Parses a JSON array of audit objects.
			return ((List<object>)Json.Deserialize(json)).Cast<Dictionary<string, object>>().ToList();
		}

		[Fact]
		public void BoughtTeeIsWornOnTheMenuDollAfterBackSyncs()
		{
			Open();
			Register(Min);
			// Tops are listed in config order, and the store plays its own music while open.
			Assert.Equal(new[] { "top_default", "top_tee", "top_blouse" }, Listed());
			Assert.Equal("StoreBGM", Audio()[1].clip.name);
			Item("top_tee").OnBuyClicked();
			// The tee's cost comes off the starting 200 coins.
			Assert.Equal("150", store.coinsText.text);
			// Back syncs the purchase behind the loading window. The registered player's sync
			// succeeds, so the store closes and loading hides.
			store.OnBackClick();
			Assert.True(Showing("UILoading"));
			Wait(() => !Showing("UIStore"));
			Assert.False(Showing("UILoading"));
			Assert.Contains("top_tee", Server.GetGameData(Min));
			Assert.Contains("top_tee", Server.GetAuditLogs(Min).Single());
			// The menu doll, not just the store's doll, now shows the tee. The last two parts are
			// empty, and the menu music returns.
			Assert.Equal(new[] { "hair_default", "top_tee", "bottom_default", null, null }, Shows(menuDoll));
			Assert.Equal("MenuBGM", Audio()[1].clip.name);
		}

		[Fact]
		public void SelectPreviewsOnTheDollAndAgainShowsWhatIsWorn()
		{
			// A disabled item is left out of its category's list.
			StoreConfig.GetInstance().GetItem("hair_curls").isEnabled = false;
			Open();
			Item("hair_bob");
			Assert.Equal(new[] { "hair_default", "hair_bob" }, Listed());
			Assert.Equal(3, store.scrollRect.content.childCount);
			// Selecting an unowned dress previews it on the store doll, hiding the top and bottom,
			// while what is worn stays unchanged.
			Item("dress_summer").OnSelectClick();
			Assert.Equal(new[] { "dress_summer", "dress_gown" }, Listed());
			Assert.Equal(3, store.scrollRect.content.childCount);
			Assert.True(Item("dress_summer").selectedObject.activeSelf);
			Assert.Equal(new[] { "hair_default", null, null, "dress_summer", null }, Shows(store.dollCustomizer));
			Assert.Equal(new[] { "hair_default", "top_default", "bottom_default", null, null }, Worn());
			// Selecting it again drops the preview, and the doll shows the worn items once more.
			Item("dress_summer").OnSelectClick();
			Assert.False(Item("dress_summer").selectedObject.activeSelf);
			Assert.Equal(Worn(), Shows(store.dollCustomizer));
			// Nothing previewed unbought and nothing to sync: back just leaves.
			int requests = Server.Requests.Count;
			store.OnBackClick();
			Assert.False(Showing("UIStore") || Showing("UIStoreConfirmExit") || Showing("UILoading"));
			Assert.Equal(requests, Server.Requests.Count);
		}

		[Theory]
		[InlineData("top_tee", AuditItemCode.Coin)]
		[InlineData("hair_curls", AuditItemCode.Gem)]
		[InlineData("top_blouse", AuditItemCode.Energy)]
		public void BuyPaysByCostTypeAndAudits(string id, AuditItemCode currency)
		{
			Open();
			// Indexed by the currency code, so Coin, Gem and Energy must keep the values 0, 1 and
			// 2 in that order.
			Func<int> balance = new Func<int>[] { player.GetCoins, player.GetGems, player.GetEnergy }[(int)currency];
			int before = balance(), cost = StoreConfig.GetInstance().GetItem(id).cost;
			// Buying pays the cost in the item's currency, equips the item and plays the purchase
			// sound and voice.
			Item(id).OnBuyClicked();
			Assert.Equal(before - cost, balance());
			Assert.True(player.IsStoreItemEquipped(id));
			Assert.True(Item(id).equippedObject.activeSelf);
			Assert.Equal(new[] { "BuySFX", "BuyVO" }, Audio()[0].played.Select(c => c.name));
			Assert.Equal(1, bought);
			// The local audit file holds one entry: the currency, the purchase event, the negative
			// cost and the balance after it.
			Dictionary<string, object> audit = Audits(File.ReadAllText(Path.Combine(Application.persistentDataPath, "audit.json"))).Single();
			Assert.Equal((currency.ToString(), "StoreItemPurchase", -cost, balance()), ((string)audit["item"], (string)audit["event"], (int)audit["amount"], (int)audit["balance"]));
			Assert.Contains(id, (string)audit["data"]);
		}

		[Fact]
		public void WearRemoveAndOverridesFollowTheDollConfig()
		{
			Open();
			// Wearing the dress leaves the top and bottom empty.
			Item("dress_summer").OnBuyClicked();
			Assert.Equal(new[] { "hair_default", null, null, "dress_summer", null }, Worn());
			// With 50 coins left after the dress, the bob can't be afforded: the insufficient
			// funds window shows, nothing is paid and the bob is not owned.
			Item("hair_bob").OnBuyClicked();
			Assert.True(Showing("UIInsufficientFunds"));
			Assert.Equal(50, player.GetCoins());
			Assert.False(player.OwnsStoreItem("hair_bob"));
			Game.GetUIMgr().Hide("UIInsufficientFunds");
			// Selecting an owned item wears it; the non-removable bottom gets its default back.
			Item("top_default").OnSelectClick();
			Assert.Equal(new[] { "hair_default", "top_default", "bottom_default", null, null }, Worn());
			// Wear puts the owned dress back on, and the default top offers no remove button.
			Item("dress_summer").OnWearClicked();
			Assert.Equal(new[] { "hair_default", null, null, "dress_summer", null }, Worn());
			Assert.False(Item("top_default").removeButtonObject.activeSelf);
			// A bought accessory can be removed, which unequips it but keeps it owned.
			Item("acc_necklace").OnBuyClicked();
			Assert.True(Item("acc_necklace").removeButtonObject.activeSelf);
			Item("acc_necklace").OnRemoveClicked();
			Assert.Equal(new[] { "hair_default", null, null, "dress_summer", null }, Worn());
			Assert.Equal(Worn(), Shows(store.dollCustomizer));
			Assert.True(Item("acc_necklace").ownedObject.activeSelf);
			// A removed dress leaves the non-removable top and bottom showing their defaults on the menu's doll.
			Item("dress_summer").OnRemoveClicked();
			// The player is registered only now, so the back sync succeeds.
			Register(Min);
			store.OnBackClick();
			Wait(() => !Showing("UIStore"));
			Assert.Equal(new[] { "hair_default", "top_default", "bottom_default", null, null }, Shows(menuDoll));
		}

		[Fact]
		public void BackWithPreviewsBuysThemOnConfirmAndSyncs()
		{
			Open();
			Register(Min);
			// Three unowned items are previewed. Back then asks for confirmation with totals of
			// 120 coins and 8 gems.
			string[] ids = { "hair_bob", "dress_gown", "acc_necklace" };
			foreach (string id in ids)
				Item(id).OnSelectClick();
			store.OnBackClick();
			Assert.True(Showing("UIStoreConfirmExit"));
			Assert.Equal(("120", "8"), (confirm.coinCostText.text, confirm.gemCostText.text));
			// Confirm buys all three, hides both windows and syncs back to the menu.
			confirm.OnBuyClick();
			Wait(() => !Showing("UIStore"));
			Assert.False(Showing("UIStoreConfirmExit"));
			Assert.True(Showing("UIMenu"));
			Assert.Equal(new[] { "hair_bob", null, null, "dress_gown", "acc_necklace" }, Worn());
			Assert.Equal(Worn(), Shows(menuDoll));
			// 200 coins less 120 leaves 80, and the gem and energy costs come off too.
			Assert.Equal((80, 2, 4), (player.GetCoins(), player.GetGems(), player.GetEnergy()));
			Assert.Contains("ConfirmSFX", Audio()[0].played.Select(c => c.name));
			List<Dictionary<string, object>> audits = Audits(Server.GetAuditLogs(Min).Single());
			// One audit entry per currency, in coin, gem, energy order, and each names the
			// necklace in its data.
			Assert.Equal(new object[] { "Coin", -120, "Gem", -8, "Energy", -1 }, audits.SelectMany(a => new[] { a["item"], a["amount"] }));
			Assert.All(audits, a => Assert.Contains("acc_necklace", (string)a["data"]));
			Assert.Contains("dress_gown", Server.GetGameData(Min));
		}

		[Fact]
		public void ConfirmNeedsTheTotalsAndStopsAtTheFirstItemNotAfforded()
		{
			Open();
			Register(Min);
			// With no energy the selected items' totals can't be met, so confirm buys nothing and
			// coins stay at 200.
			player.SetEnergy(0);
			foreach (string id in new[] { "hair_bob", "bottom_skirt", "acc_hat" })
				Item(id).OnSelectClick();
			store.OnBackClick();
			confirm.OnBuyClick();
			Assert.True(Showing("UIInsufficientFunds"));
			Assert.Equal(200, player.GetCoins());
			Game.GetUIMgr().Hide("UIInsufficientFunds");
			Game.GetUIMgr().Hide("UIStoreConfirmExit");
			// Selecting the hat again drops it from the previews, and the blouse joins them.
			Item("acc_hat").OnSelectClick();
			Item("top_blouse").OnSelectClick();
			store.OnBackClick();
			confirm.OnBuyClick();
			Wait(() => !Showing("UIStore"));
			// Config order: the bob is bought, the blouse needs energy, so the skirt after it is left.
			Assert.True(player.OwnsStoreItem("hair_bob"));
			Assert.False(player.OwnsStoreItem("top_blouse") || player.OwnsStoreItem("bottom_skirt"));
			Assert.Equal(80, player.GetCoins());
		}

		[Fact]
		public void BackSyncRetriesThenLosesTheConnection()
		{
			Open();
			// The player was never registered, so the back sync fails. Five sync requests go out
			// before the game loads Splash with a new Player instance.
			Item("top_tee").OnBuyClicked();
			store.OnBackClick();
			Wait(() => Application.loadedLevelName == "Splash");
			Assert.Equal(5, Server.Requests.Count(r => r.Path.EndsWith("/sync/")));
			Assert.NotSame(player, Player.GetInstance());
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PhotoIsPostedWithItsCaption(bool declined)
		{
			// Platform and login outcome are set before the scene loads.
			Application.platform = RuntimePlatform.Android;
			FB.LoginDeclined = declined;
			Open();
			// Share switches to photo mode. Taking the photo hides the shoot button and, once the
			// photo is done, moves to submit mode.
			store.OnShareClick();
			Assert.True(store.modePhoto.activeSelf && store.shootButton.gameObject.activeSelf && !store.modeStore.activeSelf);
			// SendMessage calls OnTakePhotoClick by name.
			store.SendMessage("OnTakePhotoClick");
			Assert.False(store.shootButton.gameObject.activeSelf);
			Wait(() => store.modeSubmit.activeSelf);
			Assert.False(store.modePhoto.activeSelf);
			store.messageInputField.text = "My new look";
			// Submitting returns to store mode whether the post succeeds or the login was
			// declined, and a declined login posts nothing.
			store.OnSubmitClick();
			Wait(() => Showing(declined ? "UIFBShareFail" : "UIFBShareSuccess"));
			Assert.True(store.modeStore.activeSelf && !store.modeSubmit.activeSelf && !Showing("UILoading"));
			Assert.Equal(declined ? 0 : 1, FB.Posts.Count);
			if (declined)
				return;
			Assert.Equal("me/photos", FB.Posts[0].Query);
			// Latin1 maps each byte to one character, so the preview's PNG bytes can be found as
			// text inside the posted form.
			string form = System.Text.Encoding.Latin1.GetString(FB.Posts[0].Form.data);
			Assert.Contains("My new look", form);
			Assert.Contains(System.Text.Encoding.Latin1.GetString(store.screenshotPreview.sprite.texture.EncodeToPNG()), form);
		}
	}
}
