namespace M3
{
	/// <summary>
	/// The currency a price or reward is paid in.
	/// </summary>
	public enum CostType
	{
		Coin,
		Energy,
		Gem
	}
}
