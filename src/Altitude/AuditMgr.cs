using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// The log of currency changes sent to the server with each sync, kept in
	/// Application.persistentDataPath/audit.json until the server has it.
	/// </summary>
	public class AuditMgr
	{
		List<object> entries = new List<object>();

		/// <summary>
		/// How many entries the last GetData handed out, or -1 when none since the last Flush.
		/// </summary>
		int sentCount = -1;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "audit.json"); }
		}

		/// <summary>
		/// Reads back the entries persisted by an earlier run.
		/// </summary>
		public void Load()
		{
			List<object> loaded = File.Exists(FilePath) ? Json.Deserialize(File.ReadAllText(FilePath)) as List<object> : null;
			entries = loaded ?? new List<object>();
			sentCount = -1;
		}

		/// <summary>
		/// Appends an entry with the time (Util.GetTimestamp), the amount changed, the balance after
		/// it, the item and event names and the optional data, and persists the log.
		/// </summary>
		public void Log(int amount, int balance, M3.AuditItemCode item, M3.AuditEventCode evt, string data = null)
		{
			Dictionary<string, object> entry = new Dictionary<string, object>();
			entry["timestamp"] = Util.GetTimestamp();
			entry["item"] = item.ToString();
			entry["event"] = evt.ToString();
			entry["amount"] = amount;
			entry["balance"] = balance;
			entry["data"] = data;
			entries.Add(entry);
			Persist();
		}

		/// <summary>
		/// The entries as a JSON array, or null when there are none.
		/// </summary>
		public string GetData()
		{
			sentCount = entries.Count;
			return entries.Count > 0 ? Json.Serialize(entries) : null;
		}

		/// <summary>
		/// Drops the entries the last GetData handed out, so entries logged while they were being
		/// sent stay for the next sync; with no GetData since the last Flush, drops them all.
		/// </summary>
		public void Flush()
		{
			entries.RemoveRange(0, sentCount < 0 ? entries.Count : Math.Min(sentCount, entries.Count));
			sentCount = -1;
			Persist();
		}

		void Persist()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, Json.Serialize(entries));
		}
	}
}
