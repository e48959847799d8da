/*
 * Plays the named time-up Animator state and sets isAnimationComplete when OnAnimationComplete
 * runs. If there is no Animator, the flag is set immediately.
 */
using UnityEngine;

namespace M3
{
	public class TimeUp : MonoBehaviour
	{
		public bool isAnimationComplete;
		[StatePopup(0)]
		public string timeUpStateName;

		public void PlayAnimation()
		{
			Animator animator = GetComponent<Animator>();

			if (null == animator)
			{
				isAnimationComplete = true;
				return;
			}

			animator.Play(timeUpStateName);
		}

		public void OnAnimationComplete()
		{
			gameObject.SetActive(false);
			isAnimationComplete = true;
		}
	}
}
