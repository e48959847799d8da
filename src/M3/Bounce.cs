/*
 * Moves this object back and forth between positionA and positionB, one leg every bounceDuration
 * seconds, in world or local space. Update adds frame time, flips the direction when a leg ends,
 * and then interpolates.
 */
using UnityEngine;

namespace M3
{
	public class Bounce : MonoBehaviour 
	{
		public Vector3		positionA;
		public Vector3		positionB;
		public float		bounceDuration = 1f;
		public bool			useLocalPosition;

		private Vector3		from;
		private Vector3		to;
		private float		bounceTime;
		private bool		forward;
		
		void	Start () 
		{
			from = positionA;
			to = positionB;
			bounceTime = 0f;
			forward = true;
		}

		void Update () 
		{
			bounceTime += Time.deltaTime;
			if( bounceTime > bounceDuration )
			{
				bounceTime %= bounceDuration;//using the modulo to prevent the bounce from skipping every other time it reaches the end
				forward = !forward;

				if( forward )
				{
					from = positionA;
					to = positionB;
				}
				else
				{
					from = positionB;
					to = positionA;
				}
			}
			
			// After the wrap the ratio stays within 0..1. For example, with a duration of 1 and a
			// time of 1.2, the time wraps to 0.2, so the new leg starts 20% of the way along.
			Vector3 newPos = Vector3.Lerp( from, to, bounceTime/bounceDuration );
			if(useLocalPosition)
			{
				transform.localPosition = newPos;
			}
			else
			{
				transform.position = newPos;
			}
		}
	}
}
