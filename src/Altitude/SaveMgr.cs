using System.Collections;
using System.IO;
using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// One save per mobile number (MIN), as JSON in Application.persistentDataPath/save_&lt;MIN&gt;.json.
	/// </summary>
	public static class SaveMgr
	{
		/// <summary>
		/// When set, every save is also written to the log.
		/// </summary>
		public static bool isDebug;

		public static void Save(IDictionary dict, string min)
		{
			string json = DictionaryToJSON(dict);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(GetPath(min), json);

			if (isDebug)
			{
				Util.LogDebug("Saved {0}: {1}", min, json);
			}
		}

		/// <summary>
		/// Null when this MIN has no save (or the file is not a JSON object).
		/// </summary>
		public static IDictionary Load(string min)
		{
			string path = GetPath(min);
			return File.Exists(path) ? Json.Deserialize(File.ReadAllText(path)) as IDictionary : null;
		}

		public static string DictionaryToJSON(IDictionary dict)
		{
			return Json.Serialize(dict);
		}

		static string GetPath(string min)
		{
			return Path.Combine(Application.persistentDataPath, "save_" + min + ".json");
		}
	}
}
