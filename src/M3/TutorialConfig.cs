/*
 * Holds the tutorial definitions in a ScriptableObject loaded lazily from Resources, and finds a
 * tutorial by exact name, returning the first match or null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace M3
{
	[Serializable]
	public class Tutorial
	{
		public string name;
        public string windowName;
		public string rootPath;
		/// <summary>
		/// A new GUID is generated on construction, unless serialized data later overwrites the
		/// field.
		/// </summary>
		public string id = Guid.NewGuid().ToString();
		public List<TutorialStep> steps = new List<TutorialStep>();
	}

	public class TutorialConfig : ScriptableObject
	{
		static TutorialConfig instance = null;

		public List<Tutorial> tutorials = new List<Tutorial>();

		public static Tutorial GetTutorial(string name)
		{
			if(null == instance)
			{
				instance = Resources.Load<TutorialConfig>("TutorialConfig");
			}
			foreach(Tutorial tutorial in instance.tutorials)
			{
				if(tutorial.name == name)
				{
					return tutorial;
				}
			}
			return null;
		}
	}
}
