// Part of a stand-in for Unity's engine API: AnimationCurve and Keyframe.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>
	/// Evaluates linearly between keys (no tangents), holding the first and last values outside them.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public float Evaluate(float time)
		{
			Keyframe[] k = this.keys;
			if (k == null || k.Length == 0)
				return 0f;
			if (time <= k[0].time)
				return k[0].value;
			for (int i = 1; i < k.Length; i++)
			{
				if (time <= k[i].time)
				{
					float span = k[i].time - k[i - 1].time;
					float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
					return k[i - 1].value + (k[i].value - k[i - 1].value) * t;
				}
			}
			return k[k.Length - 1].value;
		}
	}
}
