using UnityEngine;

namespace M3
{
	/// <summary>
	/// The boosts chosen for the next round, carried across the scene load on a kept object. The
	/// newest one is the current selection.
	/// </summary>
	public class BoostsSelected : MonoBehaviour
	{
		static BoostsSelected current = null;

		public BoostType boostsMask;

		public static BoostsSelected GetCurrent()
		{
			return current;
		}

		public bool IsBoostActive(BoostType boost)
		{
			return (boostsMask & boost) == boost && boost != BoostType.None;
		}

		void Awake()
		{
			current = this;
		}

		void OnDestroy()
		{
			if(current == this)
			{
				current = null;
			}
		}
	}
}
