/*
 * Lazily loads a ScoreConfig asset from Resources and maps a score to a currency award and to a
 * match alert through threshold tables. Each lookup copies its table, sorts the copy by ascending
 * minScore and keeps the last entry whose minScore does not exceed the score. Because of that, the
 * serialized order of the arrays does not matter. The prefab and voice-over helpers return null
 * when no alert threshold is reached.
 */
using UnityEngine;
using System;

namespace M3
{
	public class ScoreConfig: ScriptableObject
	{
		static ScoreConfig instance = null;

		public CurrencyAward[] currencyAwards;
		public MatchAlert[] matchAlerts;

		public static int GetCurrencyAward(int score)
		{
			return GetInstance().GetCurrencyAwardInternal(score);
		}
		public static GameObject GetMatchAlertPrefab(int score)
		{
			MatchAlert matchAlert = GetMatchAlert(score);
			return matchAlert == null ? null : matchAlert.prefab;
		}
		public static Altitude.Game.InfoClip GetMatchAlertVoiceOver(int score)
		{
			MatchAlert matchAlert = GetMatchAlert(score);
			return matchAlert == null ? null : matchAlert.voiceOver;
		}
		public static MatchAlert GetMatchAlert(int score)
		{
			return GetInstance().GetMatchAlertInternal(score);
		}
		static ScoreConfig GetInstance()
		{
			if(null == instance)
			{
				instance = Resources.Load<ScoreConfig>("ScoreConfig");
			}
			return instance;
		}
		public MatchAlert GetMatchAlertInternal(int score)
		{
			int length = matchAlerts.Length;
			MatchAlert[] sortedAlerts = new MatchAlert[length];
			Array.Copy(matchAlerts, sortedAlerts, length);
			// Sorting a copy leaves the serialized array untouched. Entries with equal minScore
			// have no guaranteed relative order after the sort.
			Array.Sort(sortedAlerts);

			MatchAlert currentMatchAlert = null;
			// The loop stops at the first threshold above the score. With alerts at 0, 50 and 200
			// and a score of 120, the result is the 50 entry. A score below every threshold yields
			// null.
			for(int i=0; i<length; i++)
			{
				MatchAlert alertTest = sortedAlerts[i];
				bool willAlert = alertTest.minScore <= score;
				if(willAlert)
				{
					currentMatchAlert = alertTest;
				}
				else
				{
					break;
				}
			}

			return currentMatchAlert;
		}
		public int GetCurrencyAwardInternal(int score)
		{
			int length = currencyAwards.Length;
			CurrencyAward[] sortedAwards = new CurrencyAward[length];
			Array.Copy(currencyAwards, sortedAwards, length);
			Array.Sort(sortedAwards);

			// Stays 0 when the score is below every minScore. With awards {0:0, 100:5, 500:20} and
			// a score of 250, the loop takes 0, then 5, then stops at 500 and returns 5.
			int currencyAwarded = 0;
			for(int i=0; i<length; i++)
			{
				CurrencyAward awardTest = sortedAwards[i];
				bool willAward = awardTest.minScore <= score;
				if(willAward)
				{
					currencyAwarded = awardTest.currencyAwarded;
				}
				else
				{
					break;
				}
			}

			return currencyAwarded;
		}

		/// <summary>
		/// One row of the award table: currencyAwarded applies to any score at or above minScore,
		/// until a higher row's threshold is reached.
		/// </summary>
		[Serializable]
		public class CurrencyAward : IComparable<CurrencyAward>
		{
			public int minScore;
			public int currencyAwarded;

			public int CompareTo(CurrencyAward other)
			{
				return minScore < other.minScore ? -1 : minScore > other.minScore ? 1 : 0;
			}
		}
		/// <summary>
		/// One row of the alert table, ordered by minScore like CurrencyAward; prefab and voiceOver
		/// are read through the static helpers.
		/// </summary>
		[Serializable]
		public class MatchAlert : IComparable<MatchAlert>
		{
			public int minScore;
			public GameObject prefab;
			public Altitude.Game.InfoClip voiceOver;

			public int CompareTo(MatchAlert other)
			{
				return minScore < other.minScore ? -1 : minScore > other.minScore ? 1 : 0;
			}
		}
	}
}
