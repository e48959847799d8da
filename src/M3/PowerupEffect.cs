namespace M3
{
	/// <summary>
	/// What clearing a powerup does. ExtendTime adds PowerupConfig.GetExtendTimeDuration() seconds.
	/// </summary>
	public enum PowerupEffect
	{
		None,
		ClearRow,
		ClearColumn,
		ClearType,
		ExtendTime
	}
}
