namespace M3
{
	/// <summary>
	/// The balance an audit entry changes.
	/// </summary>
	public enum AuditItemCode
	{
		Coin,
		Gem,
		Energy
	}
}
