/*
 * Each frame, shows the countdown to the next energy point while the player is recharging, and
 * hides the bar and text otherwise.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace M3
{
	public class EnergyTimerBar : MonoBehaviour 
	{
		public Image		barImage;
		public Text			timerText;
		public string		timerTextFormat = "+1 energy in {0}:{1:00}";

		public void Update () 
		{
			if( null == timerText )
				return;

			long nextTimeMS = PlayerEnergyRefiller.RemainingTime;
			bool refilling = Player.GetInstance().GetIsRechargingEnergy();

			if(barImage != null)
				barImage.enabled = refilling;

			timerText.enabled = refilling;
			if( !refilling )
				return;

			TimeSpan span = TimeSpan.FromMilliseconds(nextTimeMS);
			// Only the minutes and seconds are shown, so 125000 ms appears as 2:05 and any hours
			// part is dropped.
			timerText.text = string.Format(timerTextFormat, span.Minutes, span.Seconds);
		}
	}
}
