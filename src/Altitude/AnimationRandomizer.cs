using System.Collections.Generic;
using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// Plays one of a list of animator states, picked at random.
	/// </summary>
	public class AnimationRandomizer : MonoBehaviour
	{
		public Animator animator;
		public List<string> stateNames = new List<string>();

		/// <summary>
		/// Does nothing with no animator or no state names.
		/// </summary>
		public void PlayRandomAnimation()
		{
			if (animator == null || stateNames == null || stateNames.Count == 0)
			{
				return;
			}

			animator.Play(stateNames[Random.Range(0, stateNames.Count)]);
		}
	}
}
