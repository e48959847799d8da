/*
 * Receives remaining-time updates and asks TimeAlertConfig for an alert crossed since the previous
 * update. If one is found, it plays the alert's voice-over. It then raises the popup, bubble and
 * warning events, each only when the alert defines that part, with non-empty text or showWarning
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace M3
{
	public class TimeAlerter : MonoBehaviour
	{
		[SerializeField] StringUnityEvent onAlertPopopText;
		[SerializeField] UnityEvent onAlertPopup;
		[SerializeField] StringUnityEvent onAlertBubbleText;
		[SerializeField] UnityEvent onAlertBubble;
		[SerializeField] UnityEvent onShowAlertWarning;

		/// <summary>
		/// Starts at the largest float so the first update can match any alert below the starting
		/// time. For example, a first value of 60 fires the largest alert under 60.
		/// </summary>
		private float previousRemainingTime = float.MaxValue;

		public void OnTimeChanged(float remainingTime)
		{
			TimeAlertConfig.TimeAlert alert = TimeAlertConfig.GetAlertBetween(previousRemainingTime, remainingTime);
			// Stored before firing, so each call compares against the last reported time whether
			// or not an alert fired.
			previousRemainingTime = remainingTime;

			ActivateAlert(alert);
		}

		public void ActivateAlert(TimeAlertConfig.TimeAlert alert)
		{
			if(alert == null)
			{
				return;
			}

			// Play voice over
			Game.GetAudioMgr().PlaySFX(AudioLib.GetInfoClip(alert.voiceOver));

			// Popup
			if(alert.popupText != null && alert.popupText.Length > 0)
			{
				onAlertPopopText.Invoke(alert.popupText);
				onAlertPopup.Invoke();
			}

			// Bubble
			if(alert.bubbleText != null && alert.bubbleText.Length > 0)
			{
				onAlertBubbleText.Invoke(alert.bubbleText);
				onAlertBubble.Invoke();
			}

			// Warning
			if(alert.showWarning)
			{
				onShowAlertWarning.Invoke();
			}
		}
	}
}
