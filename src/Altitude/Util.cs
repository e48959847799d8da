using System;
using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// Logging through Debug and the clock the game keeps its timestamps in.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// The format is applied only when arguments are given, so a message with braces and no
		/// arguments is written as it is.
		/// </summary>
		public static void Log(string format, params object[] args)
		{
			Debug.Log(Format(format, args));
		}

		public static void LogWarning(string format, params object[] args)
		{
			Debug.LogWarning(Format(format, args));
		}

		public static void LogError(string format, params object[] args)
		{
			Debug.LogError(Format(format, args));
		}

		public static void LogDebug(string format, params object[] args)
		{
			Debug.Log(Format(format, args));
		}

		static long startTimestamp = long.MinValue;

		/// <summary>
		/// Milliseconds since the Unix epoch: the start time plus Time.realtimeSinceStartup, so time the
		/// engine's clock lets pass counts too; the start moves on when that clock restarts.
		/// </summary>
		public static long GetTimestamp()
		{
			long sinceStartup = (long)(Time.realtimeSinceStartup * 1000d);
			startTimestamp = Math.Max(startTimestamp, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - sinceStartup);
			return startTimestamp + sinceStartup;
		}

		static string Format(string format, object[] args)
		{
			return (args == null || args.Length == 0) ? format : string.Format(format, args);
		}
	}
}
