using System;
using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// A sound as the configs and screens reference it: the clip and the volume to play it at.
	/// </summary>
	[Serializable]
	public class InfoClip
	{
		public AudioClip clip;
		public float volume = 1f;
	}
}
