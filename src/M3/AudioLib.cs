using UnityEngine;
using System;
using System.Collections.Generic;
using Altitude.Game;

namespace M3
{
	/// <summary>
	/// Sounds by key, loaded once from the Resources asset "AudioLib".
	/// </summary>
	public class AudioLib : ScriptableObject
	{
		static AudioLib instance = null;

		public List<Entry> entries = new List<Entry>();

		/// <summary>
		/// The first entry with the key, or null when none has it.
		/// </summary>
		public static InfoClip GetInfoClip(string key)
		{
			AudioLib lib = GetInstance();
			if(null == lib || null == key)
			{
				return null;
			}
			foreach(Entry entry in lib.entries)
			{
				if(entry.key == key)
				{
					return entry.clip;
				}
			}
			return null;
		}

		static AudioLib GetInstance()
		{
			if(null == instance)
			{
				instance = Resources.Load<AudioLib>("AudioLib");
			}
			return instance;
		}

		[Serializable]
		public class Entry
		{
			public string key;
			public InfoClip clip;
		}
	}
}
