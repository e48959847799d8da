/*
 * Holds mystery box settings that are loaded once from a Resources asset. A reward is picked by
 * drawing a random number below the total weight and walking the rewards' running weight ranges.
 * The spawn chance is the entry with the largest time threshold not above the elapsed time. That
 * lookup depends on OnEnable having sorted the chances by threshold.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
	public class MysteryBoxConfig : ScriptableObject
	{
		#region Static 
		private static MysteryBoxConfig instance = null;
		public static MysteryBoxConfig Instance
		{
			get
			{
				// The loaded asset is cached, so later calls skip the Resources lookup.
				if (null == instance)
					instance = Resources.Load<MysteryBoxConfig>("MysteryBoxConfig");

				return instance;
			}
		}
		#endregion

		[Serializable]
		public class Reward
		{
			public CostType currency;
			public int amount;
			public int weight;

			public string prizeText;
			public Sprite sprite;
			public GameObject prizePrefab;

			public string instructionText;
		}

		[Serializable]
		public class ChanceToSpawn
		{
			public float elapsedTime;
			[Range(0f, 1f)]
			public float chance;
		}

		[Serializable]
		public class RealWorldReward
		{
			public Sprite sprite;
			public GameObject prizePrefab;
			public string prizeText;
			public string instructionText;
		}

		[Serializable]
		public class TutorialReward
		{
			public Sprite sprite;
			public GameObject prizePrefab;
			public string prizeText;
			public string instructionText;

			public CostType currency;
			public int amount;
		}

		public RealWorldReward realWorldReward;
		public TutorialReward tutorialReward;

		public ChanceToSpawn[] chances;

		public Reward[] rewards;

		[Range(0f, 1f)]
		public float overallChance;

		public int GetTotalWeight()
		{
			int result = 0;
			foreach (var r in rewards)
			{
				result += r.weight;
			}
			return result;
		}

		public Reward GetRandomReward()
		{
			int totalWeight = GetTotalWeight();
			int length = rewards.Length;
			int start  = 0;
			int end	   = 0;

			// The integer Range excludes its maximum. Example: weights 2 and 3 give a total of 5,
			// so rand is 0 to 4. Values 0 and 1 select the first reward, and 2 to 4 select the
			// second.
			int rand = UnityEngine.Random.Range(0, totalWeight);

			for (int i = 0; i < length; i++)
			{
				Reward reward = rewards[i];

				start  = end;
				end   += reward.weight;
				if (rand >= start && rand < end)
				{
					return reward;
				}
			}
			// Reached when no range holds rand, as with an empty array or all weights at zero.
			return null;
		}

		public float GetChanceToSpawn(float elapsedTime)
		{
			// Scans from the largest threshold down. Example: thresholds 0, 30 and 60 with an
			// elapsed time of 45 return the chance stored at 30.
			for (int i = chances.Length - 1; i >= 0; i--)
			{
				if (elapsedTime >= chances[i].elapsedTime)
				{
					return chances[i].chance;
				}
			}
			// Returned when the elapsed time is below every threshold or the array is empty.
			return 0f;
		}

		#region UnityEvents
		private void OnEnable()
		{
			Array.Sort(chances, CompareChances);
		}

		private int CompareChances(ChanceToSpawn a, ChanceToSpawn b)
		{
			return a.elapsedTime.CompareTo(b.elapsedTime);
		}
		#endregion
	}
}
