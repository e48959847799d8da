/*
 * Plays a random animation at random intervals. Each interval is drawn between minInterval and
 * maxInterval. When it elapses, an animation plays if an animator exists, and a new interval is
 * drawn.
 */
using UnityEngine;
using System;
using Altitude.Game;

namespace M3
{
	public class TimedAnimationRandomizer : AnimationRandomizer
	{
		public float minInterval;
		public float maxInterval;

		private Counter intervalCounter = new Counter();

		private void Start()
		{
			RandomizeCounter();
		}
		private void Update()
		{
			intervalCounter.Update(Time.deltaTime);
			if(intervalCounter.IsReady())
			{
				if(animator != null) 
				{
					PlayRandomAnimation();
				}
				// A new interval is drawn even without an animator, so the timer keeps cycling.
				RandomizeCounter();
			}
		}
		private void RandomizeCounter()
		{
			intervalCounter.limit = UnityEngine.Random.Range(minInterval, maxInterval);
			intervalCounter.Reset();
		}
	}
}
