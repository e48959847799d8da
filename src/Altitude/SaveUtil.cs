using System;
using System.Collections;
using System.Globalization;

namespace Altitude.Game
{
	/// <summary>
	/// Typed reads from a save dictionary.
	/// </summary>
	public static class SaveUtil
	{
		/// <summary>
		/// The value under key as T: defaultValue for a null dictionary, a missing key, a null value
		/// or a value that does not convert; numbers and strings are converted (e.g. a long to int,
		/// a number to string), lists and dictionaries are passed through.
		/// </summary>
		public static T Get<T>(IDictionary dict, string key, T defaultValue)
		{
			if (dict == null || !dict.Contains(key))
			{
				return defaultValue;
			}

			object value = dict[key];
			if (value is T)
			{
				return (T)value;
			}

			if (value == null)
			{
				return defaultValue;
			}

			try
			{
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}
	}
}
