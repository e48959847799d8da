/*
 * Store catalogue loaded lazily from a Resources asset, holding categories and items with lookups
 * by category ID, item ID and item name. OnEnable builds a cache from category ID to that
 * category's items, and GetItems reads only from that cache. The cache reflects the lists as they
 * were when OnEnable ran. The ID and name lookups are linear scans that return the first match or
 * null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace M3
{
	public class StoreConfig: ScriptableObject
	{
		static StoreConfig instance = null;

		/// <summary>
		/// Filled in OnEnable; each list keeps the order items has in the items list.
		/// </summary>
		private Dictionary<string, List<StoreItem>> itemCache;

		public List<StoreCategory> categories = new List<StoreCategory>();
		public List<StoreItem> items = new List<StoreItem>();

		public static StoreCategory GetCategory(string categoryID)
		{
			StoreConfig instance = GetInstance();

			List<StoreCategory> categories = instance.categories;
			int count = categories.Count;
			for(int i=0; i<count; i++)
			{
				StoreCategory category = categories[i];
				if(categoryID.Equals(category.id))
				{
					return category;
				}
			}
			return null;
		}

		public static StoreConfig GetInstance()
		{
			if(null == instance)
			{
				instance = Resources.Load<StoreConfig>("StoreConfig");
			}
			return instance;
		}

		public StoreItem GetItem(string itemID)
		{
			foreach(StoreItem item in items)
			{
				if(item.id.Equals(itemID))
				{
					return item;
				}
			}
			return null;
		}
		public StoreItem GetItemByName(string itemName)
		{
			foreach(StoreItem item in items)
			{
				if(item.name.Equals(itemName))
				{
					return item;
				}
			}
			return null;
		}

		public List<StoreItem> GetItems(StoreCategory category)
		{
			return GetItems(category.id);
		}

		public List<StoreItem> GetItems(string categoryID)
		{
			// Returns null, not an empty list, for a null ID or an ID with no category. A known
			// category with no items gives an empty list.
			if(categoryID != null && itemCache.ContainsKey(categoryID))
			{
				return itemCache[categoryID];
			}	
			return null;
		}

		void OnEnable()
		{
			itemCache = new Dictionary<string, List<StoreItem>>();
			// Every category gets a list even if no item refers to it. If two categories share an
			// id, the later assignment replaces a list that is still empty at this point, so both
			// share one list.
			foreach(StoreCategory category in categories)
			{
				itemCache[category.id] = new List<StoreItem>();
			}

			foreach(StoreItem item in items)
			{
				string itemCategoryID = item.categoryID;
				// Items whose categoryID is null or names no category are left out of the cache,
				// so GetItems never returns them.
				if(itemCategoryID == null || !itemCache.ContainsKey(itemCategoryID))
				{
					continue;
				}
				List<StoreItem> categoryItems = itemCache[itemCategoryID];
				categoryItems.Add(item);
			}
		}
	}
	/// <summary>
	/// Store entry as serialized in the asset; its categoryID must equal some StoreCategory id for
	/// the item to appear in GetItems.
	/// </summary>
	[Serializable]
	public class StoreItem
	{
		public string id;
		public string categoryID;
		public string name;
		public CostType costType;
		public int cost;
		public int ordinal;
		public bool isDefault;
		public bool isEnabled;
		public Sprite sprite;
		[DollPartOption] public string dollPartOptionID;
	}
	[Serializable]
	public class ClothingStoreItem : StoreItem {}

	[Serializable]
	public class StoreCategory
	{
		public string id;
		public string name;
		public int ordinal;
	}

	public class StoreCategoryAttribute : PropertyAttribute {}
}
