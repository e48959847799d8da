using System.Collections.Generic;

namespace Altitude.Game
{
	/// <summary>
	/// An analytics event: a name (e.g. "Screen") and its value (e.g. the window's name).
	/// </summary>
	public class AnalyticsEvent
	{
		public readonly string name;
		public readonly string value;

		public AnalyticsEvent(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}

	/// <summary>
	/// Sends each event to every added provider, e.g. "[GoogleAnalytics] Screen: UIMenu".
	/// </summary>
	public class AnalyticsMgr
	{
		public enum Type
		{
			GoogleAnalytics,
			Swrve
		}

		List<Type> providers = new List<Type>();

		public void Add(Type type)
		{
			if (!providers.Contains(type))
			{
				providers.Add(type);
			}
		}

		public void Init()
		{
			foreach (Type provider in providers)
			{
				Util.Log("[{0}] Init", provider);
			}
		}

		public void LogEvent(AnalyticsEvent analyticsEvent)
		{
			foreach (Type provider in providers)
			{
				Util.Log("[{0}] {1}: {2}", provider, analyticsEvent.name, analyticsEvent.value);
			}
		}
	}
}
