/*
 * Lazily loaded list of countdown alerts, each keyed by the remaining time at which it fires.
 * GetAlertBetween rebuilds a cache sorted by descending remainingTime when the cache is missing or
 * flagged invalid. It then returns the first alert whose time lies strictly between the two given
 * times.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace M3
{
	public class TimeAlertConfig : ScriptableObject
	{
		static TimeAlertConfig instance = null;

		public List<TimeAlert> alerts;

		public bool isCacheInvalid;
		private TimeAlert[] alertCache;

		public static TimeAlert GetAlertBetween(float previousTime, float nextTime)
		{
			TimeAlertConfig instance = GetInstance();
			instance.RebuildCache();

			TimeAlert[] sortedAlerts = instance.alertCache;
			int count = sortedAlerts.Length;

			for(int i=0; i<count; i++)
			{
				TimeAlert timeAlert = sortedAlerts[i];
				float time = timeAlert.remainingTime;

				// Both bounds are exclusive and the cache is largest-first, so crossing several
				// alerts in one call returns only the largest. With alerts at 30 and 10, going
				// from 31 to 5 returns 30; going from 30 to 29 returns none.
				if(previousTime > time && time > nextTime)
				{
					return timeAlert;
				}
			}

			return null;
		}

		static TimeAlertConfig GetInstance()
		{
			if(null == instance)
			{
				instance = Resources.Load<TimeAlertConfig>("TimeAlertConfig");
			}
			return instance;
		}

		public void SortAlerts()
		{
			alerts.Sort(TimeAlertComparer);
			isCacheInvalid = true;
		}

		public void RebuildCache()
		{
			if(isCacheInvalid || alertCache == null)
			{
				alertCache = new TimeAlert[alerts.Count];
				alerts.CopyTo(alertCache);

				Array.Sort(alertCache, TimeAlertComparer);
				
				isCacheInvalid = false;
			}	
		}

		/// <summary>
		/// The comparison is reversed, so larger remainingTime values sort first.
		/// </summary>
		private int TimeAlertComparer(TimeAlert a, TimeAlert b)
		{
			return a.remainingTime < b.remainingTime ? 1 : a.remainingTime > b.remainingTime ? -1 : 0;
		}

		[Serializable]
		public class TimeAlert
		{
			public float remainingTime;
			[AudioLibKey] public string voiceOver;
			public string bubbleText;
			public string popupText;
			public bool showWarning;
		}
	}
}
