namespace M3
{
	/// <summary>
	/// Why an audited balance changed.
	/// </summary>
	public enum AuditEventCode
	{
		EnergyRegen,
		EnergyRefill,
		BoostPurchase,
		GameCost,
		MatchReward,
		CurrencyAttachment,
		MysteryBoxReward,
		StoreItemPurchase
	}
}
