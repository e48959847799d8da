/*
 * Runs the store screen. It lists one category's items as pooled widgets, previews them on a doll
 * customizer, buys them with coins, gems or energy, and equips them while refilling non-removable
 * doll parts with defaults. Widgets report clicks through four events that route to the select,
 * buy, wear and remove handlers. Each handler changes player or preview state and then refreshes
 * every active widget through ReloadItems. A photo mode captures the screen into a reused texture
 * and posts it with a caption. Leaving the store first checks for previewed unowned items, then
 * retries synchronization up to five times before hiding itself.
 */
using Altitude.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
    public class UIStore : UIM3
    {
        /// <summary>
        /// Seconds waited after the screenshot is taken before photo mode gives way to submit mode.
        /// </summary>
        public float shootAnimationDuration = 1.0f;

        public GameObject storeItemPrefab;
        public ScrollRect scrollRect;

        [StoreCategory]
        public string defaultStoreCategory;

        public Text coinsText;
        public Text gemsText;

        public DollCustomizer dollCustomizer;

        public GameObject modeStore;
        public GameObject modePhoto;
        public GameObject modeSubmit;
        public InputField messageInputField;
        public Image screenshotPreview;

        public Button shootButton;
        public Button submitButton;
        public Animator shootAnimator;

        [AudioLibKey]
        public string storeBgmKey;

        [AudioLibKey]
        public string menuBgmKey;

        [SerializeField]
        private UnityEngine.Events.UnityEvent onItemBought;

        /// <summary>
        /// Wraps the serialized UnityEvent so code listeners and inspector listeners share one
        /// event. OnItemBuy fires it after each successful purchase.
        /// </summary>
        public event UnityEngine.Events.UnityAction OnItemBought
        {
            add { onItemBought.AddListener(value); }
            remove { onItemBought.RemoveListener(value); }
        }    

        public Altitude.Game.InfoClip purchaseSFX;
        public Altitude.Game.InfoClip[] purchaseVOs;
 
        /// <summary>
        /// Checked at the start of OnItemBuy, where a false result drops the purchase without any
        /// message. Awake resets it to DefaultWillAllowPurchase, so a replacement must be assigned
        /// after Awake.
        /// </summary>
        public Func<string, bool> willAllowPurchase;

        private Player player;

        /// <summary>
        /// Pool of item widgets, reused across categories by position. A widget is hidden rather
        /// than destroyed when a category has fewer items than the pool.
        /// </summary>
        private List<UIStoreItem> storeItemComponents = new List<UIStoreItem>();

        /// <summary>
        /// Screenshot texture kept between photos and reused while the screen size stays the same.
        /// OnSubmitClick encodes it, so a photo must be taken before submitting.
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// Default purchase gate, which allows every item.
        /// </summary>
        public static bool DefaultWillAllowPurchase(string storeItemID)
        {
            return true;
        }

        public override void OnGainFocus()
        {
            base.OnGainFocus();

            AudioLibBGMPlayer.Play(this.storeBgmKey);
        }

        public override void OnLoseFocus()
        {
            base.OnLoseFocus();

            AudioLibBGMPlayer.Play(this.menuBgmKey);
        }

        public override void Awake()
        {
            base.Awake();

            // Awake caches the player and subscribes to its currency events. OnDestroy removes
            // both handlers.
            this.storeItemComponents = new List<UIStoreItem>();

            this.player = Player.GetInstance();
            this.coinsText.text = this.player.GetCoins().ToString();
            this.gemsText.text = this.player.GetGems().ToString();
            this.player.OnCoinsChanged += this.OnCoinsChanged;
            this.player.OnGemsChanged += this.OnGemsChanged;

            willAllowPurchase = UIStore.DefaultWillAllowPurchase;
        }

        public override void OnDestroy()
        {
            if (this.player != null)
            {
                this.player.OnCoinsChanged -= this.OnCoinsChanged;
            }

            if (this.player != null)
            {
                this.player.OnGemsChanged -= this.OnGemsChanged;
            }
        }

        public void OnEnable()
        {
            // This object may be disabled upon Awake, so on re-enable we need to reload the items.
            if (null != this.dollCustomizer)
            {
                this.dollCustomizer.gameObject.SetActive(true);
                this.dollCustomizer.UpdatePreviewedItems();
                this.dollCustomizer.UpdateParts();
                this.ReloadItems();
            }
        }

        public void OnDisable()
        {
            if (null != this.dollCustomizer)
            {
                this.dollCustomizer.gameObject.SetActive(false);
            }
        }

        public override void Start()
        {
            this.LoadStoreCategory(this.defaultStoreCategory);
        }

        public void OnBackClick()
        {
            // Order matters here. Previewed items that aren't owned send the player to the confirm
            // dialog, which handles its own purchase and sync. Only without those does a dirty
            // player sync, and otherwise the store simply hides.
            bool showConfirmDialog = false;

            // Check for unpurchased items
            List<StoreItem> items = StoreConfig.GetInstance().items;
            foreach (StoreItem item in items)
            {
                if (this.dollCustomizer.IsItemPreviewed(item.id) &&
                    !this.player.OwnsStoreItem(item.id))
                {
                    showConfirmDialog = true;
                    break;
                }
            }

            if (showConfirmDialog)
            {
                Game.GetUIMgr().Show("UIStoreConfirmExit");
                return;
            }

            if (Player.GetInstance().GetIsSyncDirty())
            {
                Game.GetUIMgr().Show("UILoading");

                // Resetting the counter gives every exit the full five attempts.
                this.syncAttempts = 0;

                this.Synchronize();
                return;
            }

            this.Back();
        }

        public void OnShareClick()
        {
            // Enters photo mode with the shoot button visible and the store and submit panels
            // hidden.
            if (null != this.shootButton)
            {
                this.shootButton.gameObject.SetActive(true);
            }

            if (null != this.modePhoto)
            {
                this.modePhoto.SetActive(true);
            }

            if (null != this.modeStore)
            {
                this.modeStore.SetActive(false);
            }

            if (null != this.modeSubmit)
            {
                this.modeSubmit.SetActive(false);
            }
        }

        public void OnTakePhotoClick()
        {
            if (null != this.shootButton)
            {
                // Hiding the shoot button here keeps it off the capture, which happens later in
                // OnShootComplete.
                this.shootButton.gameObject.SetActive(false);
            }

            if (null != this.shootAnimator)
            {
                this.shootAnimator.SetTrigger("Shoot");
            }
            StartCoroutine(this.OnShootComplete());
        }

        public void OnSubmitClick()
        {
            // Whatever the result, the callback drops the loading overlay, returns to store mode
            // and then shows a success or failure popup.
            Action<bool> onShareComplete = (isSuccessful) =>
            {
                Game.GetUIMgr().Hide("UILoading");

                if (null != this.modePhoto)
                {
                    this.modePhoto.SetActive(false);
                }

                if (null != this.modeStore)
                {
                    this.modeStore.SetActive(true);
                }

                if (null != this.modeSubmit)
                {
                    this.modeSubmit.SetActive(false);
                }

                if (isSuccessful)
                {
                    Game.GetUIMgr().Show("UIFBShareSuccess");
                }
                else
                {
                    Game.GetUIMgr().Show("UIFBShareFail");
                }
            };

            Game.GetUIMgr().Show("UILoading");

            string caption = this.messageInputField.text;
            // Encodes the texture that OnShootComplete last filled.
            byte[] png = this.texture.EncodeToPNG();
            FacebookSocial.PostPhoto(png, caption, onShareComplete);
        }

        public void OnCancelClick()
        {
            if (null != this.modePhoto)
            {
                this.modePhoto.SetActive(false);
            }

            if (null != this.modeStore)
            {
                this.modeStore.SetActive(true);
            }

            if (null != this.modeSubmit)
            {
                this.modeSubmit.SetActive(false);
            }
        }

        public void LoadStoreCategory(string storeCategoryID)
        {
            // The loop runs to the larger of the item count and the pool size. For example, 3
            // items with 5 pooled widgets updates widgets 0 to 2 and hides 3 and 4, while 6 items
            // with 5 widgets reuses all five and creates one more. A disabled item hides its
            // slot's widget, or creates none if the slot has no widget.
            if (null == this.storeItemPrefab || null == this.scrollRect)
            {
                Altitude.Game.Util.LogWarning("UIStore needs its 'Store Item Prefab' and 'Scroll Rect' set.");
                return;
            }

            List<StoreItem> storeItems = StoreConfig.GetInstance().GetItems(storeCategoryID);
            // With no list for the category, the widgets keep showing whatever they showed before.
            if (null == storeItems)
            {
                Altitude.Game.Util.Log("no store items found for category {0}", storeCategoryID);
                return;
            }

            int numStoreItems = storeItems.Count;
            int numStoreItemComponents = this.storeItemComponents.Count;
            for (int i = 0, n = System.Math.Max(numStoreItems, numStoreItemComponents); i < n; ++i)
            {
                StoreItem storeItem = i < numStoreItems ? storeItems[i] : null;
                UIStoreItem storeItemComponent = i < numStoreItemComponents ? this.storeItemComponents[i] : null;

                bool isItemSelected = this.IsItemSelected(storeItem);

                bool isValid = storeItem != null && storeItem.isEnabled;
                if (isValid && storeItemComponent != null)
                {
                    // Update component
                    storeItemComponent.storeItem = storeItem;
                    storeItemComponent.isSelected = isItemSelected;
                    storeItemComponent.Reload();
                    storeItemComponent.gameObject.SetActive(true);
                }
                else if (isValid && null == storeItemComponent)
                {
                    // Create new component
                    GameObject storeItemObject = UnityEngine.Object.Instantiate(this.storeItemPrefab);
                    // Passing false keeps the prefab's local layout values under the scroll
                    // content instead of preserving its world position.
                    storeItemObject.transform.SetParent(this.scrollRect.content, false);

                    storeItemComponent = storeItemObject.GetComponent<UIStoreItem>();
                    storeItemComponent.storeItem = storeItem;
                    storeItemComponent.isSelected = isItemSelected;
                    storeItemComponent.Reload();

                    // Handlers are attached only when a widget is created, and reused widgets keep
                    // them.
                    storeItemComponent.OnWear += this.OnItemWear;
                    storeItemComponent.OnBuy += this.OnItemBuy;
                    storeItemComponent.OnRemove += this.OnItemRemove;
                    storeItemComponent.OnSelect += this.OnItemSelect;

                    this.storeItemComponents.Add(storeItemComponent);
                }
                else if (!isValid && storeItemComponent != null)
                {
                    // Remove existing component
                    storeItemComponent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Linear search by the item's name, not its id. It also looks at hidden widgets and
        /// returns the first match, or null if none matches.
        /// </summary>
        public UIStoreItem GetStoreItemUI(string itemName)
        {
            foreach (UIStoreItem item in this.storeItemComponents)
            {
                if (item.storeItem.name.Equals(itemName))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Waits until the end of the frame, captures the whole screen into an RGB24 texture
        /// without mipmaps, shows it in the preview, and after shootAnimationDuration switches to
        /// submit mode.
        /// </summary>
        private IEnumerator OnShootComplete()
        {
            // Use WaitForEndOfFrame() to ensure the UI is not open while taking the pic
            yield return new WaitForEndOfFrame();
            // Take a screenshot of the entire screen
            int screenWidth = Screen.width;
            int screenHeight = Screen.height;

            // The texture is made again whenever the screen size has changed since the last photo.
            if (null == this.texture || this.texture.width != screenWidth || this.texture.height != screenHeight)
            {
                this.texture = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
            }

            // ReadPixels copies from the active render target into the texture's memory, and Apply
            // uploads it so the preview sprite shows the new pixels.
            this.texture.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
            this.texture.Apply();

            if (null != this.screenshotPreview)
            {
                // A pivot of Vector2.zero puts the sprite's origin at its bottom-left corner.
                this.screenshotPreview.sprite = Sprite.Create(
                    this.texture,
                    new Rect(0.0f, 0.0f, screenWidth, screenHeight),
                    Vector2.zero);
            }

            yield return new WaitForSeconds(this.shootAnimationDuration);

            if (null != this.modePhoto)
            {
                this.modePhoto.SetActive(false);
            }

            if (null != this.modeStore)
            {
                this.modeStore.SetActive(false);
            }

            if (null != this.modeSubmit)
            {
                this.modeSubmit.SetActive(true);
            }
        }

        /// <summary>
        /// Selecting an owned item that isn't equipped also equips it. The preview toggles:
        /// selecting the previewed item again sets that part's preview back to the equipped item,
        /// which may be null, and any other item becomes the preview.
        /// </summary>
        private void OnItemSelect(string storeItemID)
        {
            // Try to wear the item if it is owned and not equipped
            Player player = Player.GetInstance();
            if (!player.IsStoreItemEquipped(storeItemID) && player.OwnsStoreItem(storeItemID))
            {
                this.Wear(storeItemID);
            }

            if (null != this.dollCustomizer)
            {
                // Normally we just want to preview the item, however if it's
                // the same as what we've bought and the player wants to see
                // what it looks like to the player, then clear the previewed
                // items.

                // get dollpart from the store item
                StoreItem storeItem = StoreConfig.GetInstance().GetItem(storeItemID);
                DollPartOption dollPartOption = DollConfig.GetInstance().GetPartOption(storeItem.dollPartOptionID);

                // For example, if a red hat is previewed while a blue hat is equipped, selecting
                // the red hat again shows the blue hat.
                if (this.IsItemSelected(storeItemID))
                {
                    // Item is already selected, so clear selection from customizer.
                    int dollPartID = dollPartOption.dollPartID;
                    this.dollCustomizer.SetPreviewedItem(dollPartID, player.GetEquippedStoreItem(dollPartID));
                }
                else
                {
                    this.dollCustomizer.SetPreviewedItem(storeItemID);
                }
                this.dollCustomizer.UpdateParts();
            }

            this.ReloadItems();
        }

        /// <summary>
        /// Only coins, energy and gems are checked. Any other cost type leaves didPayCost false and
        /// leads to the insufficient-funds screen.
        /// </summary>
        private void OnItemBuy(string storeItemID)
        {
            // Did someone tell us we're not allowed to purchase?
            if (!this.willAllowPurchase(storeItemID))
            {
                return;
            }

            StoreItem storeItem = StoreConfig.GetInstance().GetItem(storeItemID);

            bool didPayCost = false;
            int cost = storeItem.cost;
            CostType costType = storeItem.costType;

            switch (costType)
            {
                case CostType.Coin:
                    didPayCost = this.player.GetCoins() >= cost;
                    break;
                case CostType.Energy:
                    didPayCost = this.player.GetEnergy() >= cost;
                    break;
                case CostType.Gem:
                    didPayCost = this.player.GetGems() >= cost;
                    break;
            }

            if (didPayCost)
            {
                // Coins are taken with RemoveCoins, while gems and energy are set to the reduced
                // total. For example, 120 gems and a 50-gem cost give SetGems(70).
                switch (costType)
                {
                    case CostType.Coin:
                        this.player.RemoveCoins(cost);
                        break;
                    case CostType.Gem:
                        this.player.SetGems(this.player.GetGems() - cost);
                        break;
                    case CostType.Energy:
                        this.player.SetEnergy(this.player.GetEnergy() - cost);
                        break;
                }

                // The audit payload is {"items":[id]}. The entry records the negative cost and the
                // balance after deduction, so the example above logs -50 with 70.
                List<string> storeItemIDList = new List<string>();
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["items"] = storeItemIDList;
                storeItemIDList.Add(storeItemID);

                switch (storeItem.costType)
                {
                    case CostType.Coin:
                        Game.GetAuditMgr().Log(-cost, player.GetCoins(), AuditItemCode.Coin, AuditEventCode.StoreItemPurchase, Altitude.Game.Json.Serialize(data));
                        break;
                    case CostType.Energy:
                        Game.GetAuditMgr().Log(-cost, player.GetEnergy(), AuditItemCode.Energy, AuditEventCode.StoreItemPurchase, Altitude.Game.Json.Serialize(data));
                        break;
                    case CostType.Gem:
                        Game.GetAuditMgr().Log(-cost, player.GetGems(), AuditItemCode.Gem, AuditEventCode.StoreItemPurchase, Altitude.Game.Json.Serialize(data));
                        break;
                }

                // OnItemWear equips the item and then runs OnItemSelect. Because the bought item
                // is now the equipped one, either branch of the preview toggle leaves it shown on
                // the doll.
                this.player.GiveStoreItem(storeItemID);
                this.OnItemWear(storeItemID);

                Game.GetAudioMgr().PlaySFX(this.purchaseSFX, 1.0f);
            
                if (this.purchaseVOs != null && this.purchaseVOs.Length > 0)
                {
                    // The int overload of Random.Range excludes its upper bound, so any index from
                    // 0 to Length - 1 can be picked.
                    int randomIndex = UnityEngine.Random.Range(0, purchaseVOs.Length);
                    Altitude.Game.InfoClip vo = this.purchaseVOs[randomIndex];
                    Game.GetAudioMgr().PlaySFX(vo, 1.0f);
                }

                onItemBought.Invoke();
            }
            else
            {
                Game.GetUIMgr().Show("UIInsufficientFunds");
            }
        }

        /// <summary>
        /// Equipping always comes before selection, so OnItemSelect sees the item as already
        /// equipped and doesn't equip it a second time.
        /// </summary>
        private void OnItemWear(string storeItemID)
        {
            this.Wear(storeItemID);
            this.OnItemSelect(storeItemID);
        }

        /// <summary>
        /// Equips the item in its doll part and clears every part listed by GetPartOverrides for
        /// that part. It then walks all non-removable parts, and each one that is empty and has no
        /// equipped part among its own override list gets a default item.
        /// </summary>
        private void Wear(string storeItemID)
        {
            DollConfig dollConfig = DollConfig.GetInstance();
            StoreConfig storeConfig = StoreConfig.GetInstance();

            // Equip the new item
            StoreItem storeItem = storeConfig.GetItem(storeItemID);
            DollPartOption dollPartOption = dollConfig.GetPartOption(storeItem.dollPartOptionID);
            this.player.EquipStoreItem(storeItemID, dollPartOption.dollPartID);

            // Unequip the old item
            DollPart part = dollConfig.GetPart(dollPartOption.dollPartID);
            List<int> overridesIDs = dollConfig.GetPartOverrides(part.enumID);

            foreach (int overriddenDollPartID in overridesIDs)
            {
                this.player.UnequipStoreItem(overriddenDollPartID);
            }

            // Check for default items of items that were unequipped and cannot be unequipped
            foreach (DollPart dp in dollConfig.parts)
            {
                if (dp.isRemovable)
                {
                    // Doll part may be removed. Skip it.
                    continue;
                }

                if (null != this.player.GetEquippedStoreItem(dp.enumID))
                {
                    // Doll Part is already equipped by store item. Skip it.
                    continue;
                }

                // If the non-removable doll part was over written, and there
                // is no equipped doll part someone else that does not
                // override it, put the default back
                List<int> overrides = dollConfig.GetPartOverrides(dp.enumID);
                bool overrideIsEquipped = false;

                foreach (int dpID in overrides)
                {
                    if (null != this.player.GetEquippedStoreItem(dpID))
                    {
                        overrideIsEquipped = true;
                        break;
                    }
                }

                if (!overrideIsEquipped)
                {
                    // Takes the first default item in config order whose option belongs to this
                    // part. If there is none, the part stays empty.
                    foreach (StoreItem si in storeConfig.items)
                    {
                        if (si.isDefault)
                        {
                            DollPartOption dpo = dollConfig.GetPartOption(si.dollPartOptionID);
                            if (dpo.dollPartID == dp.enumID)
                            {
                                this.player.EquipStoreItem(si.id, dpo.dollPartID);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unequips the item's doll part. The preview for that part is cleared only if this item
        /// was the one previewed, so a different previewed item stays on the doll.
        /// </summary>
        private void OnItemRemove(string storeItemID)
        {
            StoreItem storeItem = StoreConfig.GetInstance().GetItem(storeItemID);
            DollPartOption dollPartOption = DollConfig.GetInstance().GetPartOption(storeItem.dollPartOptionID);
            this.player.UnequipStoreItem(dollPartOption.dollPartID);

            if (null != this.dollCustomizer && this.dollCustomizer.IsItemPreviewed(storeItemID))
            {
                this.dollCustomizer.SetPreviewedItem(dollPartOption.dollPartID, null);
                this.dollCustomizer.UpdateParts();
            }

            this.ReloadItems();
        }

        private void ReloadItems()
        {
            // Hidden widgets are skipped because they hold items from an earlier category or a
            // disabled slot.
            foreach (UIStoreItem storeItemComponent in this.storeItemComponents)
            {
                if (storeItemComponent.gameObject.activeSelf)
                {
                    storeItemComponent.isSelected = this.IsItemSelected(storeItemComponent.storeItem);
                    storeItemComponent.Reload();
                }
            }
        }

        private void OnCoinsChanged()
        {
            if (null != this.coinsText && null != this.player)
            {
                this.coinsText.text = this.player.GetCoins().ToString();
            }
        }

        private void OnGemsChanged()
        {
            if (null != this.gemsText && null != this.player)
            {
                this.gemsText.text = this.player.GetGems().ToString();
            }
        }

        /// <summary>
        /// A null item counts as not selected, which covers pool slots beyond the current item
        /// list.
        /// </summary>
        private bool IsItemSelected(StoreItem item)
        {
            return item != null && this.IsItemSelected(item.id);
        }

        /// <summary>
        /// An item counts as selected when the customizer previews it. Without a customizer, no
        /// item is selected.
        /// </summary>
        private bool IsItemSelected(string storeItemID)
        {
            bool selected = false;
            if (null != this.dollCustomizer)
            {
                // get dollpart from the store item
                selected = this.dollCustomizer.IsItemPreviewed(storeItemID);
            }

            return selected;
        }

        /// <summary>
        /// The first call makes syncAttempts 1, and each failure retries while the count is below
        /// 5. That allows at most five Synchronize calls before ConnectionLost.
        /// </summary>
        private int maxSyncAttempts = 5;
        private int syncAttempts;

        private void Synchronize()
        {
            this.syncAttempts++;
            Player.GetInstance().Synchronize(this.OnSynchronize);
        }

        private void OnSynchronize(bool isSuccess)
        {
            if (isSuccess)
            {
                Game.GetUIMgr().Hide("UILoading");
                this.Back();
            }
            else
            {
                if (this.syncAttempts < this.maxSyncAttempts)
                {
                    Altitude.Game.Util.Log("Failed to synchronize. Retrying. Attempt {0}", this.syncAttempts);
                    this.Synchronize();
                }
                else
                {
                    GameFlow.ConnectionLost();
                }
            }
        }

        /// <summary>
        /// Only the store itself is hidden, and the loading overlay is handled by the callers.
        /// </summary>
        private void Back()
        {
            Game.GetUIMgr().Hide("UIStore");
        }
    }
}
