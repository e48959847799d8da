using UnityEngine;
using System;
using System.Collections.Generic;

namespace M3
{
	/// <summary>
	/// The doll's parts and the options each part can show, loaded from the Resources asset
	/// "DollConfig". Store items name an option; the option names the part it goes on.
	/// </summary>
	public class DollConfig : ScriptableObject
	{
		static DollConfig instance = null;

		public List<DollPart> parts = new List<DollPart>();
		public List<DollPartOption> options = new List<DollPartOption>();

		public static DollConfig GetInstance()
		{
			if(null == instance)
			{
				instance = Resources.Load<DollConfig>("DollConfig");
			}
			return instance;
		}

		/// <summary>
		/// Linear search by enumID; null means no match.
		/// </summary>
		public DollPart GetPart(int dollPartID)
		{
			foreach(DollPart part in parts)
			{
				if(part.enumID == dollPartID)
				{
					return part;
				}
			}
			return null;
		}

		/// <summary>
		/// Linear search by id; null means no match.
		/// </summary>
		public DollPartOption GetPartOption(string dollPartOptionID)
		{
			foreach(DollPartOption option in options)
			{
				if(option.id == dollPartOptionID)
				{
					return option;
				}
			}
			return null;
		}

		/// <summary>
		/// The parts that cannot be worn together with this one: wearing it takes them off.
		/// </summary>
		public List<int> GetPartOverrides(int dollPartID)
		{
			return GetPart(dollPartID).overrides;
		}
	}

	[Serializable]
	public class DollPart
	{
		public int enumID;
		/// <summary>
		/// Also the name of the part's Image under the DollCustomizer.
		/// </summary>
		public string name;
		/// <summary>
		/// A part that is not removable always shows something: its default item when nothing
		/// else is worn on it or over it.
		/// </summary>
		public bool isRemovable;
		/// <summary>
		/// enumIDs of the parts this one overrides. Listed both ways (a dress overrides the top,
		/// and the top the dress), so either one takes the other off.
		/// </summary>
		public List<int> overrides = new List<int>();
	}

	[Serializable]
	public class DollPartOption
	{
		public string id;
		public int dollPartID;
		public Sprite sprite;
	}
}
