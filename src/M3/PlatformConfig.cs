/*
 * Exposes platform settings through static read-only properties backed by a Resources asset that
 * loads on first access. The nested Interval turns days, hours, minutes and seconds into a
 * millisecond count for the subcheck interval.
 */
using System;
using UnityEngine;

namespace M3
{
	public class PlatformConfig : ScriptableObject
	{
		#region Static
		private static PlatformConfig instance = null;
		private static PlatformConfig Instance
		{
			get
			{
				if (null == instance)
					instance = Resources.Load<PlatformConfig>("PlatformConfig");

				return instance;
			}
		}

		public static bool SkipGates { get { return Instance.skipGates; } }
		public static AltitudePlatformMgr.ForcedParams ForcedParameters { get { return Instance.forcedParameters; } }
		public static AltitudePlatformMgr.ForcedMboxParams ForcedMboxParameters { get { return Instance.forcedMboxParameters; } }
		public static long SubcheckInterval { get { return Instance.subcheckInterval.GetMilliseconds(); } }
		#endregion

		[Serializable]
		public class Interval
		{
			[Range(0, 59)]
			public int seconds;
			[Range(0, 59)]
			public int minutes;
			[Range(0, 23)]
			public int hours;
			public int days;

			public long GetMilliseconds()
			{
				// Each unit count is multiplied by a long, so the sum is computed in long
				// arithmetic. Example: 1 day and 2 hours give 86,400,000 + 7,200,000 = 93,600,000
				// ms.
				return (days * (long)TimeSpan.FromDays(1).TotalMilliseconds +
						hours * (long)TimeSpan.FromHours(1).TotalMilliseconds +
						minutes * (long)TimeSpan.FromMinutes(1).TotalMilliseconds +
						seconds * (long)TimeSpan.FromSeconds(1).TotalMilliseconds);
			}
		}

		public bool skipGates;
		[EnumFlags]
		public AltitudePlatformMgr.ForcedParams forcedParameters;
		public AltitudePlatformMgr.ForcedMboxParams forcedMboxParameters;
		public Interval subcheckInterval;
	}
}
