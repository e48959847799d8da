/*
 * Widget for one store item. Reload redraws price, icon and currency sprite from the assigned
 * StoreItem, shows exactly one of the for-sale, owned or equipped markers based on the player's
 * state, and sets the remove button and selected marker. Clicks don't act on their own: each click
 * handler raises a string event carrying the item's id, which the owner subscribes to. The owner
 * sets storeItem and isSelected before each Reload.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
    public class UIStoreItem : MonoBehaviour
    {
        public Text costText;
        public Image itemImage;
        public Image costImage;
        public GameObject forSaleObject;
        public GameObject ownedObject;
        public GameObject equippedObject;
        public GameObject removeButtonObject;
        public GameObject selectedObject;

        public Sprite coinSprite;
        public Sprite gemSprite;
        public Sprite energySprite;

        [HideInInspector]
        public StoreItem storeItem;

        [HideInInspector]
        public bool isSelected;

        /// <summary>
        /// The events are created in field initializers so listeners can be added before Awake.
        /// Outside code reaches them only through the add and remove accessors below.
        /// </summary>
        private StringUnityEvent onBuy = new StringUnityEvent();
        private StringUnityEvent onWear = new StringUnityEvent();
        private StringUnityEvent onRemove = new StringUnityEvent();
        private StringUnityEvent onSelect = new StringUnityEvent();

        public event UnityEngine.Events.UnityAction<string>  OnBuy
        {
            add { onBuy.AddListener(value); }
            remove { onBuy.RemoveListener(value); }
        }

        public event UnityEngine.Events.UnityAction<string> OnWear
        {
            add { onWear.AddListener(value); }
            remove { onWear.RemoveListener(value); }
        }

        public event UnityEngine.Events.UnityAction<string> OnRemove
        {
            add { onRemove.AddListener(value); }
            remove { onRemove.RemoveListener(value); }            
        }

        public event UnityEngine.Events.UnityAction<string> OnSelect
        {
            add { onSelect.AddListener(value); }
            remove { onSelect.RemoveListener(value); }
        }

        public void Reload()
        {
            // Without an item, Reload does nothing and the previous visuals stay as they were.
            if (this.storeItem == null)
            {
                return;
            }

            if (null != this.costText)
            {
                this.costText.text = this.storeItem.cost.ToString();
            }

            if (null != this.itemImage)
            {
                this.itemImage.sprite = storeItem.sprite;
            }

            if (null != this.costImage)
            {
                // A cost type other than these three keeps whatever currency sprite was shown
                // before.
                switch (this.storeItem.costType)
                {
                    case CostType.Coin:
                        this.costImage.sprite = this.coinSprite;
                        break;
                    case CostType.Energy:
                        this.costImage.sprite = this.energySprite;
                        break;
                    case CostType.Gem:
                        this.costImage.sprite = this.gemSprite;
                        break;
                }
            }

            Player player = Player.GetInstance();
            string storeItemID = this.storeItem.id;

            // The item is for sale when not owned, equipped when owned and equipped, and otherwise
            // owned. Each SetActive is called only when the marker's state differs.
            if (!player.OwnsStoreItem(storeItemID))
            {
                if (!this.forSaleObject.activeSelf)
                {
                    this.forSaleObject.SetActive(true);
                }

                if (this.ownedObject.activeSelf)
                {
                    this.ownedObject.SetActive(false);
                }

                if (this.equippedObject.activeSelf)
                {
                    this.equippedObject.SetActive(false);
                }
            }
            else if (player.IsStoreItemEquipped(storeItemID))
            {
                if (this.forSaleObject.activeSelf)
                {
                    this.forSaleObject.SetActive(false);
                }

                if (this.ownedObject.activeSelf)
                {
                    this.ownedObject.SetActive(false);
                }

                if (!this.equippedObject.activeSelf)
                {
                    this.equippedObject.SetActive(true);
                }
            }
            else
            {
                if (this.forSaleObject.activeSelf)
                {
                    this.forSaleObject.SetActive(false);
                }

                if (!this.ownedObject.activeSelf)
                {
                    this.ownedObject.SetActive(true);
                }

                if (this.equippedObject.activeSelf)
                {
                    this.equippedObject.SetActive(false);
                }
            }

            // Retrieve doll part and override data
            DollConfig dollConfig = DollConfig.GetInstance();
            DollPartOption dollPartOption = dollConfig.GetPartOption(this.storeItem.dollPartOptionID);
            DollPart dollPart = dollConfig.GetPart(dollPartOption.dollPartID);
            // The remove button follows whether the item's doll part is removable, not whether the
            // item is owned.
            if (this.removeButtonObject.activeSelf != dollPart.isRemovable)
            {
                this.removeButtonObject.SetActive(dollPart.isRemovable);
            }

            // Selected
            if (this.selectedObject.activeSelf != this.isSelected)
            {
                this.selectedObject.SetActive(this.isSelected);
            }
        }

        /// <summary>
        /// Each click handler reads storeItem.id, so it needs an item assigned before any click.
        /// </summary>
        public void OnSelectClick()
        {
            this.onSelect.Invoke(this.storeItem.id);
        }

        public void OnBuyClicked()
        {
            this.onBuy.Invoke(this.storeItem.id);
        }

        public void OnWearClicked()
        {
            this.onWear.Invoke(this.storeItem.id);
        }

        public void OnRemoveClicked()
        {
            this.onRemove.Invoke(this.storeItem.id);
        }
    }
}
