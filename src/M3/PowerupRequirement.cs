namespace M3
{
	/// <summary>
	/// The match that makes a powerup: four or five gems in a line.
	/// </summary>
	public enum PowerupRequirement
	{
		None,
		Match4,
		Match5
	}
}
