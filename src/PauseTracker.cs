/*
 * Keeps one lazily created pause flag and raises the pause or resume event only when the flag
 * actually changes. The static events forward subscriptions to the instance delegates.
 */
using UnityEngine;
using System;

public class PauseTracker {
	public static event Action OnPause {
		add { GetInstance().Paused += value; }
		remove { GetInstance().Paused -= value; }
	}

	public static event Action OnResume {
		add { GetInstance().Resumed += value; }
		remove { GetInstance().Resumed -= value; }
	}

	private Action Paused;
	private Action Resumed;

	private bool isPaused;

	public static bool GetIsPaused() {
		return GetInstance().isPaused;
	}

	public static void Pause() {
		GetInstance().SetIsPaused(true);
	}

	public static void Resume() {
		GetInstance().SetIsPaused(false);
	}

	private static PauseTracker instance = null;
	private static PauseTracker GetInstance() {
		if (instance == null) {
			instance = new PauseTracker();
		}
		return instance;
	}

	private void SetIsPaused(bool value) {
		// Repeated Pause or Resume calls return here, so listeners fire only once per change.
		if(value == this.isPaused) {
			return;
		}

		this.isPaused = value;

		if(this.isPaused) {
			if (Paused != null) {
				Paused();
			}
		} else {
			if (Resumed != null) {
				Resumed();
			}
		}
	}
}
