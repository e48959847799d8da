using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// The doll on the menu and store screens. Each part shows on a child Image named after the part.
/// The store previews items on it before they are bought or worn.
/// </summary>
public class DollCustomizer : MonoBehaviour
{
    /// <summary>
    /// Store item id previewed on each part, by part enumID; null shows nothing there.
    /// </summary>
    private Dictionary<int, string> previewedItems = new Dictionary<int, string>();

    /// <summary>
    /// Previews what the player wears; a non-removable part left bare, with nothing over it, gets
    /// its default item.
    /// </summary>
    public void UpdatePreviewedItems()
    {
        Player player = Player.GetInstance();
        foreach (DollPart part in DollConfig.GetInstance().parts)
        {
            previewedItems[part.enumID] = player.GetEquippedStoreItem(part.enumID);
        }
        CoverBareParts();
    }

    /// <summary>
    /// Puts each part's previewed option on its Image; a part with nothing previewed is hidden.
    /// </summary>
    public void UpdateParts()
    {
        DollConfig dollConfig = DollConfig.GetInstance();
        foreach (DollPart part in dollConfig.parts)
        {
            Transform child = transform.Find(part.name);
            Image image = child != null ? child.GetComponent<Image>() : null;
            if (image == null)
            {
                continue;
            }

            string itemId = GetPreviewedItem(part.enumID);
            DollPartOption option = itemId != null ? dollConfig.GetPartOption(StoreConfig.GetInstance().GetItem(itemId).dollPartOptionID) : null;
            image.sprite = option != null ? option.sprite : null;
            image.gameObject.SetActive(option != null);
        }
    }

    public bool IsItemPreviewed(string itemId)
    {
        return itemId != null && previewedItems.ContainsValue(itemId);
    }

    /// <summary>
    /// Previews the item on the part its option goes on.
    /// </summary>
    public void SetPreviewedItem(string itemId)
    {
        StoreItem storeItem = StoreConfig.GetInstance().GetItem(itemId);
        SetPreviewedItem(DollConfig.GetInstance().GetPartOption(storeItem.dollPartOptionID).dollPartID, itemId);
    }

    /// <summary>
    /// Previews the item (null: nothing) on the part and takes the parts it overrides off.
    /// </summary>
    public void SetPreviewedItem(int partId, string itemId)
    {
        DollConfig dollConfig = DollConfig.GetInstance();
        previewedItems[partId] = itemId;
        if (itemId != null)
        {
            foreach (int overriddenId in dollConfig.GetPartOverrides(partId))
            {
                previewedItems[overriddenId] = null;
            }
        }
        CoverBareParts();
    }

    /// <summary>
    /// A non-removable part left bare, with nothing over it, gets back what the player wears
    /// there, else its default item.
    /// </summary>
    private void CoverBareParts()
    {
        DollConfig dollConfig = DollConfig.GetInstance();
        foreach (DollPart part in dollConfig.parts)
        {
            if (part.isRemovable || GetPreviewedItem(part.enumID) != null)
            {
                continue;
            }

            bool isOverridden = false;
            foreach (int overridingId in dollConfig.GetPartOverrides(part.enumID))
            {
                isOverridden |= GetPreviewedItem(overridingId) != null;
            }

            if (!isOverridden)
            {
                previewedItems[part.enumID] = GetWornOrDefaultItem(part.enumID);
            }
        }
    }

    private string GetPreviewedItem(int partId)
    {
        string itemId;
        previewedItems.TryGetValue(partId, out itemId);
        return itemId;
    }

    private string GetWornOrDefaultItem(int partId)
    {
        string itemId = Player.GetInstance().GetEquippedStoreItem(partId);
        if (itemId != null)
        {
            return itemId;
        }

        foreach (StoreItem item in StoreConfig.GetInstance().items)
        {
            if (item.isDefault && DollConfig.GetInstance().GetPartOption(item.dollPartOptionID).dollPartID == partId)
            {
                return item.id;
            }
        }
        return null;
    }
}
} /* namespace M3 */
