using UnityEngine;

namespace M3
{
	/// <summary>
	/// Follows the store item named itemName, once the store UI exists.
	/// </summary>
	public class StoreItemRectTransformCopier : RectTransformCopier 
	{
		public string	itemName;
		private UIStore	storeUI;

		protected override void Start () 
		{
			storeUI = GameObject.FindObjectOfType<UIStore>();
			base.Start();
		}
		
		protected override void Update () 
		{
			// The store is looked up again each frame until found, because it may load after this
			// component.
			if( null == storeUI )
				storeUI = GameObject.FindObjectOfType<UIStore>();

			if( storeUI != null )
			{
				UIStoreItem item = storeUI.GetStoreItemUI(itemName);
				if(item != null)
					target = item.transform as RectTransform;
			}

			// if we failed to find the UI store item, we either lost our target,
			// or the scene isn't fully initialized yet...so just keep the timer string moving up... 

			base.Update();
		}
	}
}
