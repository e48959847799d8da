/*
 * Energy refill screen that shows energy, gems, the refill cost and the passive refill rate, and
 * switches between the full and empty markers. Refilling spends a fixed number of gems to set
 * energy to the maximum and logs both changes with the audit manager. Player change events,
 * subscribed in Start and removed in OnDestroy, keep the texts current.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
	public class UIEnergyRefill : UIM3
	{
		public Text minuteRefillRateText;

		public string hourRefillRateFormat = "refills every {0} hours";

		public Text energyText;
		public Text gemsText;
		public Text gemRefillRateText;
		public Text refillCostText;
		public Text notEnoughGemsText;
		public string notEnoughGemsMessage;

		public RectTransform energyFull;
		public RectTransform energyEmpty;

		public override void Start()
		{
			base.Start();

			Player player = Player.GetInstance();

			if( energyText != null )
				energyText.text = player.GetEnergy().ToString();

			if( gemsText != null )
				gemsText.text = player.GetGems().ToString();

			if( refillCostText != null )
				refillCostText.text = GetRefillCost().ToString();

			if (gemRefillRateText != null)
				gemRefillRateText.text = PlayerConfig.GemsPerXSeconds.ToString();

			if (minuteRefillRateText != null)
			{
				// Seconds are converted to hours, so 7200 shows as 2 and 5400 as 1.5.
				double hours = PlayerConfig.SecondsPerXGems/3600d;
				minuteRefillRateText.text = string.Format (hourRefillRateFormat, hours.ToString() );
			}

			// Energy at or above the maximum counts as full, and only one of the two markers is
			// shown.
			bool isEnergyFull = (player.GetEnergy() >= PlayerConfig.MaxEnergy);
			if( energyEmpty != null )
				energyEmpty.gameObject.SetActive( !isEnergyFull );
			if( energyFull != null )
				energyFull.gameObject.SetActive( isEnergyFull );

			player.OnEnergyChanged += OnEnergyChanged;
			player.OnGemsChanged += OnGemsChanged;
		}
		
		public override void 	OnDestroy()
		{
			base.OnDestroy();
			Player player = Player.GetInstance();
			player.OnEnergyChanged -= OnEnergyChanged;
			player.OnGemsChanged -= OnGemsChanged;
		}
		
		public void 	OnRefillClick()
		{
			Player player = Player.GetInstance();
			int maxEnergy = PlayerConfig.MaxEnergy;

			int cost = GetRefillCost();
			// The gem check comes before the full-energy check, so a player with full energy and
			// too few gems still sees the insufficient-gems window.
			if( player.GetGems() < cost )
			{
				if( notEnoughGemsText != null )
					notEnoughGemsText.text = notEnoughGemsMessage;

				Game.GetUIMgr().Show("UIInsufficientGems");
				return;
			}

			// When energy is already full, the method returns without charging gems.
			if( player.GetEnergy() >= maxEnergy )
				return;

			player.SetGems( player.GetGems() - cost );
			Game.GetAuditMgr().Log( -cost, player.GetGems(), AuditItemCode.Gem, AuditEventCode.EnergyRefill, null );

			int prevEnergy = player.GetEnergy();
			player.SetEnergy(maxEnergy);
			// The logged change is the amount actually added: going from 2 to a maximum of 5 logs
			// +3.
			Game.GetAuditMgr().Log( maxEnergy-prevEnergy, maxEnergy, AuditItemCode.Energy, AuditEventCode.EnergyRefill, null );
		}

		private void	OnEnergyChanged()
		{
			Player player = Player.GetInstance();
			if( energyText != null )
				energyText.text = player.GetEnergy().ToString();

			bool isEnergyFull = (player.GetEnergy() >= PlayerConfig.MaxEnergy);
			if( energyEmpty != null )
				energyEmpty.gameObject.SetActive( !isEnergyFull );
			if( energyFull != null )
				energyFull.gameObject.SetActive( isEnergyFull );

			// The cost text is refreshed only while energy is below full.
			if( !isEnergyFull && refillCostText != null )
				refillCostText.text = GetRefillCost().ToString();
		}
		
		private void	OnGemsChanged()
		{
			if( gemsText != null )
				gemsText.text = Player.GetInstance().GetGems().ToString();
		}
		
		private int		GetRefillCost()
		{
			// The cost is a fixed config value and does not depend on current energy.
			return PlayerConfig.EnergyRefillGemCost;
		}
	}
}
