using UnityEngine;

namespace M3
{
	/// <summary>
	/// Editor hint: a string field holding a state name of the given Animator layer.
	/// </summary>
	public class StatePopupAttribute : PropertyAttribute
	{
		public int layer;

		public StatePopupAttribute(int layer)
		{
			this.layer = layer;
		}
	}
}
