// Stand-in for the Altitude game framework's Util (logging and time helpers).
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

		/// <summary>
		/// Milliseconds since the Unix epoch.
		/// </summary>
		public static long GetTimestamp()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		static string Format(string format, object[] args)
		{
			return (args == null || args.Length == 0) ? format : string.Format(format, args);
		}
	}
}
