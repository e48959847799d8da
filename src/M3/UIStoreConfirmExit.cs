/*
 * Confirmation dialog for leaving the store while previewed items aren't owned. On focus it shows
 * the coin and gem totals of those items. Buying requires both totals to be covered, then
 * purchases and equips the items, writes one audit entry per currency spent, and synchronizes a
 * dirty player with up to five attempts. Afterwards it closes the dialog and the store and shows
 * the menu. Energy-priced items are left out of the shown totals and the up-front check, but each
 * item is checked with CanAfford as it is bought.
 */
using Altitude.Game;
using System.Collections.Generic;
using UnityEngine.UI;

namespace M3
{
    public class UIStoreConfirmExit : UIM3
    {
        public DollCustomizer dollCustomizer;
        public Text coinCostText;
        public Text gemCostText;

        public Altitude.Game.InfoClip purchaseSFX;

        public override void OnGainFocus()
        {
            base.OnGainFocus();

            this.coinCostText.text = this.GetTotalCost(CostType.Coin).ToString();
            this.gemCostText.text = this.GetTotalCost(CostType.Gem).ToString();
        }

        public void OnBuyClick()
        {
            Player player = Player.GetInstance();

            int coinCost = this.GetTotalCost(CostType.Coin);
            int gemCost = this.GetTotalCost(CostType.Gem);

            // Only the coin and gem totals are compared here, and energy is not part of this
            // check.
            if (player.GetCoins() >= coinCost &&
                player.GetGems() >= gemCost)
            {
                // Purchase
                this.PurchasePreviewedItems();

                // A clean player skips synchronization and closes right away.
                if (player.GetIsSyncDirty())
                {
                    Game.GetUIMgr().Show("UILoading");

                    this.syncAttempts = 0;

                    this.Synchronize();

                    return;
                }

                this.Close();
            }
            else
            {
                Game.GetUIMgr().Show("UIInsufficientFunds");
            }
        }

        /// <summary>
        /// Works like the store's retry: at most five Synchronize calls before ConnectionLost.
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
                this.Close();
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

        private void Close()
        {
            Game.GetUIMgr().Hide("UIStoreConfirmExit");
            Game.GetUIMgr().Hide("UIStore");
            Game.GetUIMgr().Show("UIMenu");
        }

        /// <summary>
        /// Walks the store config in order and stops at the first previewed unowned item the player
        /// can't afford, so items after it stay unbought. Each item bought is given, equipped in
        /// its part, and the parts that part overrides are unequipped.
        /// </summary>
        private void PurchasePreviewedItems()
        {
            Player player = Player.GetInstance();

            // Get total costs
            List<StoreItem> allStoreItems = StoreConfig.GetInstance().items;
            int coinCost = 0;
            int gemCost = 0;
            int energyCost = 0;
            List<string> storeItemIDList = new List<string>();
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["items"] = storeItemIDList;

            // Purchase all the items previewed
            foreach (StoreItem storeItem in allStoreItems)
            {
                if (this.dollCustomizer.IsItemPreviewed(storeItem.id) &&
                    !player.OwnsStoreItem(storeItem.id))
                {
                    if (!player.CanAfford(storeItem.cost, storeItem.costType))
                    {
                        // Out of money
                        break;
                    }

                    switch (storeItem.costType)
                    {
                        case CostType.Coin:
                            player.RemoveCoins(storeItem.cost);
                            break;
                        case CostType.Energy:
                            player.SetEnergy(player.GetEnergy() - storeItem.cost);
                            break;
                        case CostType.Gem:
                            player.SetGems(player.GetGems() - storeItem.cost);
                            break;
                    }

                    player.GiveStoreItem(storeItem.id);

                    DollPartOption dollPartOption = DollConfig.GetInstance().GetPartOption(storeItem.dollPartOptionID);
                    player.EquipStoreItem(storeItem.id, dollPartOption.dollPartID);
                    foreach (int overriddenDollPartID in DollConfig.GetInstance().GetPartOverrides(dollPartOption.dollPartID))
                    {
                        player.UnequipStoreItem(overriddenDollPartID);
                    }

                    // Spend is summed per currency so that each currency gets one audit entry.
                    // Every entry carries the full id list across currencies. For example, coin
                    // items at 30 and 20 plus a 10-gem item log -50 coins and -10 gems, and both
                    // entries list all three ids.
                    switch (storeItem.costType)
                    {
                        case CostType.Coin:
                            coinCost += storeItem.cost;
                            break;
                        case CostType.Energy:
                            energyCost += storeItem.cost;
                            break;
                        case CostType.Gem:
                            gemCost += storeItem.cost;
                            break;
                    }
                    storeItemIDList.Add(storeItem.id);
                }
            }

            if (coinCost > 0)
            {
                Game.GetAuditMgr().Log(-coinCost, player.GetCoins(), AuditItemCode.Coin, AuditEventCode.StoreItemPurchase, Altitude.Game.Json.Serialize(data));
            }

            if (gemCost > 0)
            {
                Game.GetAuditMgr().Log(-gemCost, player.GetGems(), AuditItemCode.Gem, AuditEventCode.StoreItemPurchase, Altitude.Game.Json.Serialize(data));
            }

            if (energyCost > 0)
            {
                Game.GetAuditMgr().Log(-energyCost, player.GetEnergy(), AuditItemCode.Energy, AuditEventCode.StoreItemPurchase, Altitude.Game.Json.Serialize(data));
            }

            // The purchase sound plays once here, after the loop.
            Game.GetAudioMgr().PlaySFX(this.purchaseSFX, 1.0f);
        }

        /// <summary>
        /// Sums the prices of previewed unowned items of one currency and returns 0 when the
        /// customizer or coin text is missing. For example, previewed unowned items costing 40 and
        /// 15 coins plus one owned 25-coin item give 55.
        /// </summary>
        private int GetTotalCost(CostType costType)
        {
            if (null == this.dollCustomizer || null == this.coinCostText)
            {
                return 0;
            }

            int totalCost = 0;
            Player player = Player.GetInstance();

            List<StoreItem> storeItems = StoreConfig.GetInstance().items;
            foreach (StoreItem item in storeItems)
            {
                if (item.costType != costType)
                {
                    // skip calculation if item is not the same cost type
                    continue;
                }
                if (this.dollCustomizer.IsItemPreviewed(item.id) &&
                    !player.OwnsStoreItem(item.id))
                {
                    totalCost += item.cost;
                }
            }

            return totalCost;
        }
    }
}
