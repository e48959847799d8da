/*
 * Holds back play during the ready-set-go intro. Start disables the gem picker, time tracker,
 * shuffle button and pause button. Each of the three show callbacks plays its voice-over.
 * OnAnimationComplete re-enables those controls and deactivates this object.
 */
using UnityEngine;
using UnityEngine.UI;
using Altitude.Game;

namespace M3
{
	public class LevelKickoff : MonoBehaviour 
	{
		public InfoClip		readyVoiceOver;
		public InfoClip		setVoiceOver;
		public InfoClip		goVoiceOver;

		public GemPicker	gemPicker;
		public TimeTracker	timeTracker;
		
		public Button		shuffleButton;
		public Button		pauseButton;

		public void	Start()
		{
			// While a tutorial is showing, nothing is disabled, so the controls stay usable.
			if( Game.GetTutorialMgr().IsTutorialShowing() )
				return;
	
			SetBehaviourEnabled( gemPicker, false );
			SetBehaviourEnabled( timeTracker, false );
			SetBehaviourEnabled( shuffleButton, false );
			SetBehaviourEnabled( pauseButton, false );
		}

		public void OnReadyShow()
		{
			Game.GetAudioMgr().PlaySFX( readyVoiceOver, 1 );
		}

		public void OnSetShow()
		{
			Game.GetAudioMgr().PlaySFX( setVoiceOver, 1 );
		}

		public void OnGoShow()
		{
			Game.GetAudioMgr().PlaySFX( goVoiceOver, 1 );
		}

		public void OnAnimationComplete()
		{
			SetBehaviourEnabled( gemPicker, true );
			SetBehaviourEnabled( timeTracker, true );
			SetBehaviourEnabled( shuffleButton, true );
			SetBehaviourEnabled( pauseButton, true );

			// Deactivating the intro object here means it runs only once per level load.
			gameObject.SetActive( false );
		}

		private void		SetBehaviourEnabled( MonoBehaviour behaviour, bool isEnabled )
		{
			if( behaviour != null )
				behaviour.enabled = isEnabled;
		}
	}
}
