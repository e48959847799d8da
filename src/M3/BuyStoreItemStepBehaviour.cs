/*
 * While this step is active, the store's purchase gate is replaced so that only the item named
 * storeItemName can be bought, and that purchase also advances the tutorial. OnExit puts back the
 * store's default gate.
 */
using UnityEngine;
using System;

namespace M3
{
	public class BuyStoreItemStepBehaviour : BaseStepBehaviour 
	{
		public string storeItemName;

		private UIStore store;

		public override void OnEnter()
		{
			base.OnEnter();
			store = GameObject.FindObjectOfType<UIStore>();
			store.willAllowPurchase = WillAllowPurchase;
		}
		public override void OnExit()
		{
			base.OnExit();
			store.willAllowPurchase = UIStore.DefaultWillAllowPurchase;
		}

		/// <summary>
		/// Looks the item up by ID, but compares its display name, not its ID, with storeItemName.
		/// </summary>
		private bool WillAllowPurchase(string storeItemID)
		{
			StoreItem item = StoreConfig.GetInstance().GetItem(storeItemID);
			bool allowed =  item.name.Equals(storeItemName);

			if(allowed)
			{
				Game.GetTutorialMgr().NextStep();
			}

			return allowed;
		}
	}
}
