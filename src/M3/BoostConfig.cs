using UnityEngine;

namespace M3
{
	/// <summary>
	/// Boost prices in coins and the ExtraTime boost's seconds, loaded once from the Resources
	/// asset "BoostConfig".
	/// </summary>
	public class BoostConfig : ScriptableObject
	{
		static BoostConfig instance = null;

		public int shuffleCost;
		public int extraTimeCost;
		public int powerupCost;
		/// <summary>
		/// Seconds the ExtraTime boost adds to a round.
		/// </summary>
		public float extraTime = 10.0f;

		/// <summary>
		/// The price of one boost; None or a mask of several gives 0.
		/// </summary>
		public static int GetCost(BoostType boost)
		{
			BoostConfig config = GetInstance();
			switch(boost)
			{
				case BoostType.Shuffle: return config.shuffleCost;
				case BoostType.ExtraTime: return config.extraTimeCost;
				case BoostType.Powerup: return config.powerupCost;
			}
			return 0;
		}

		public static float GetExtraTime()
		{
			return GetInstance().extraTime;
		}

		static BoostConfig GetInstance()
		{
			if(null == instance)
			{
				instance = Resources.Load<BoostConfig>("BoostConfig");
			}
			return instance;
		}
	}
}
