using System;

namespace M3
{
	/// <summary>
	/// Boosts bought before a round; combined as a mask.
	/// </summary>
	[Flags]
	public enum BoostType
	{
		None = 0,
		Shuffle = 1 << 0,
		ExtraTime = 1 << 1,
		Powerup = 1 << 2
	}
}
