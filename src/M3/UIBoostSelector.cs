/*
 * Boost selection screen shown before a level. Toggling shuffle, extra time or power-up recomputes
 * the pending boost cost, and the coin display eases toward the coins left after that cost. Go
 * charges the coins and one energy point, logs both with the audit manager, passes the chosen
 * boosts to the next scene in a persistent object, and requests the scene change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
	public class UIBoostSelector : UIM3 
	{
		public Text 		coinsText;
		public Toggle		shuffleToggle;
		public Toggle		extraTimeToggle;
		public Toggle		powerUpToggle;
		public Text			shuffleCostText;
		public Text			extraTimeCostText;
		public Text			powerUpCostText;

		/// <summary>
		/// Sum of the costs of the toggles that are currently on. CheckToggle rebuilds it, and Go
		/// deducts it.
		/// </summary>
		private int			boostCost = 0;
		/// <summary>
		/// Update moves displayedCoins toward desiredCoins a step each frame.
		/// </summary>
		private float		displayedCoins = 0;
		private float		desiredCoins = 0;
		private	bool		willUpdateCoinDisplay = false;

		public override void	Start () 
		{
			base.Start();

			Player player = Player.GetInstance();
			desiredCoins = displayedCoins = player.GetCoins();
			willUpdateCoinDisplay = true;

			if( coinsText != null )
				coinsText.text = player.GetCoins().ToString();

			if( shuffleCostText != null )
				shuffleCostText.text = BoostConfig.GetCost( BoostType.Shuffle ).ToString();

			if( extraTimeCostText != null )
				extraTimeCostText.text = BoostConfig.GetCost( BoostType.ExtraTime ).ToString();
			
			if( powerUpCostText != null )
				powerUpCostText.text = BoostConfig.GetCost( BoostType.Powerup ).ToString();

			// The subscriptions added here are removed in OnDestroy.
			player.OnCoinsChanged += OnCoinsChanged;

			if( shuffleToggle != null )
				shuffleToggle.onValueChanged.AddListener( OnShuffleToggleChanged );

			if( extraTimeToggle != null )
				extraTimeToggle.onValueChanged.AddListener( OnExtraTimeToggleChanged );
			
			if( powerUpToggle != null )
				powerUpToggle.onValueChanged.AddListener( OnPowerUpToggleChanged );
		}
		
		public override void 	OnDestroy()
		{
			Player.GetInstance().OnCoinsChanged -= OnCoinsChanged;

			if( shuffleToggle != null )
				shuffleToggle.onValueChanged.RemoveListener( OnShuffleToggleChanged );
			
			if( extraTimeToggle != null )
				extraTimeToggle.onValueChanged.RemoveListener( OnExtraTimeToggleChanged );
			
			if( powerUpToggle != null )
				powerUpToggle.onValueChanged.RemoveListener( OnPowerUpToggleChanged );

			base.OnDestroy();
		}
		
		public void		OnGoClick( string sceneName )
		{
			Game.GetUIMgr().Show("UILoading");
			
			// add boost(s) to game state
			BoostType boostsMask = BoostType.None;
			// Each selected boost adds its flag, so shuffle plus power-up gives Shuffle | Powerup.
			if( shuffleToggle != null && shuffleToggle.isOn )
				boostsMask |= BoostType.Shuffle;
			
			if( extraTimeToggle != null && extraTimeToggle.isOn )
				boostsMask |= BoostType.ExtraTime;
			
			if( powerUpToggle != null && powerUpToggle.isOn )
				boostsMask |= BoostType.Powerup;
		
			GameObject go = new GameObject("Boosts Selected");
			BoostsSelected boostsSelected = go.AddComponent<BoostsSelected>();
			boostsSelected.boostsMask = boostsMask;
			// The object survives the scene load, so the next level can read the mask.
			DontDestroyOnLoad( go );

			Player player = Player.GetInstance();
			// Deducts the total that CheckToggle already kept, not a fresh count of the toggles.
			player.SetCoins( player.GetCoins() - boostCost );
			Game.GetAuditMgr().Log( -boostCost, player.GetCoins(), AuditItemCode.Coin, AuditEventCode.BoostPurchase, null );

			Player.GetInstance().SetEnergy( Player.GetInstance().GetEnergy()-1 );
			Game.GetAuditMgr().Log( -1, player.GetEnergy(), AuditItemCode.Energy, AuditEventCode.GameCost, null );

			Game.GetGameStateMgr().SetNextState(sceneName);

			// if we don't reset this, the deny button will think we have 1 coin
			// between now and the beginning of next level...which will cause 
			// it the check box to appear to get checked
			willUpdateCoinDisplay = false;
		}

		public void 	OnBackClick()
		{
			Game.GetUIMgr().Hide(name);
		}

		private void 	Update()
		{
			if(!willUpdateCoinDisplay)
				return;

			// Each frame closes a quarter of the remaining gap: going from 100 toward 60 it shows
			// 90, then 82.5, so the speed depends on the frame rate.
			displayedCoins = Mathf.Lerp(displayedCoins, desiredCoins, 0.25f);
			if( coinsText != null )
				coinsText.text = Mathf.RoundToInt(displayedCoins).ToString();	
		}
		
		private void	OnCoinsChanged()
		{
			// Subtracts the pending boost cost so the display matches the coins left after Go.
			desiredCoins = Player.GetInstance().GetCoins() - boostCost;
		}

		private void 	OnShuffleToggleChanged( bool isOn )
		{
			CheckToggle( shuffleToggle, BoostType.Shuffle );
		}

		private void 	OnExtraTimeToggleChanged( bool isOn )
		{
			CheckToggle( extraTimeToggle, BoostType.ExtraTime );
		}

		private void 	OnPowerUpToggleChanged( bool isOn )
		{
			CheckToggle( powerUpToggle, BoostType.Powerup );
		}

		private void	CheckToggle( Toggle toggle, BoostType boostType )
		{
			int cost = BoostConfig.GetCost( boostType );
			// A toggle just turned on is rejected if its cost exceeds the coins left after the
			// boosts already counted. With 100 coins and 60 already selected, a boost costing 50
			// fails because 50 > 40.
			if( toggle.isOn && cost > (Player.GetInstance().GetCoins()-boostCost) )
			{
				toggle.isOn = false;
				Game.GetUIMgr().Show("UIInsufficientFunds");
			}

			// The total is rebuilt from all toggles, so it stays correct after a rejection
			// switches one off.
			boostCost = 0;
			if( shuffleToggle != null && shuffleToggle.isOn )
				boostCost += BoostConfig.GetCost( BoostType.Shuffle );
			if( extraTimeToggle != null && extraTimeToggle.isOn )
				boostCost += BoostConfig.GetCost( BoostType.ExtraTime );
			if( powerUpToggle != null && powerUpToggle.isOn )
				boostCost += BoostConfig.GetCost( BoostType.Powerup );

			// this is so the coins are animated
			desiredCoins = Player.GetInstance().GetCoins() - boostCost;
		}
	}
}
