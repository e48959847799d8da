namespace M3
{
	/// <summary>
	/// Rich-text colours for log lines.
	/// </summary>
	public static class LogColor
	{
		public const string TutorialStep = "cyan";
		public const string EnergyReplenished = "lime";
	}
}
