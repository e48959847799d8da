// Part of a stand-in for Unity's engine API: components with no device behind them (Animator, ParticleSystem,
// AudioSource, AudioClip, SpriteRenderer, Canvas, CanvasGroup, ICanvasRaycastFilter, Gizmos).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// No controller or clips: keeps the state it was told to play and its parameters. Triggers are bools
	/// that stay set until ResetTrigger (nothing consumes them), readable with GetBool as in Unity.
	/// </summary>
	public class Animator : Behaviour
	{
		/// <summary>
		/// Parameters by name (a list, so that a clone gets its own copy).
		/// </summary>
		private readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

		/// <summary>The state last given to Play (null before); for a host to read.</summary>
		public string currentStateName { get; private set; }

		/// <summary>Every state given to Play, in order; for a host to read.</summary>
		public readonly List<string> playedStates = new List<string>();

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			this.currentStateName = stateName;
			this.playedStates.Add(stateName);
		}

		private void Set(string name, object value)
		{
			this.parameters.RemoveAll(p => p.Key == name);
			this.parameters.Add(new KeyValuePair<string, object>(name, value));
		}

		private T Get<T>(string name)
		{
			foreach (KeyValuePair<string, object> p in this.parameters)
			{
				if (p.Key == name && p.Value is T v)
					return v;
			}
			return default(T);
		}

		public void SetBool(string name, bool value) { this.Set(name, value); }
		public bool GetBool(string name) { return this.Get<bool>(name); }
		public void SetFloat(string name, float value) { this.Set(name, value); }
		public float GetFloat(string name) { return this.Get<float>(name); }
		public void SetInteger(string name, int value) { this.Set(name, value); }
		public int GetInteger(string name) { return this.Get<int>(name); }
		public void SetTrigger(string name) { this.Set(name, true); }
		public void ResetTrigger(string name) { this.Set(name, false); }
	}

	/// <summary>
	/// No particles: a system plays from the first time it is asked about and is alive for duration seconds,
	/// or for ever when it loops.
	/// </summary>
	public class ParticleSystem : Component
	{
		[NonSerialized]
		private float? startTime;

		public bool loop = true;
		public float duration = 5f;

		public bool IsAlive()
		{
			this.startTime = this.startTime ?? Time.time;
			return this.loop || Time.time < this.startTime.Value + this.duration;
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds; 0 unless a host sets it.</summary>
		public float length { get; set; }
	}

	/// <summary>
	/// No sound device: what was played is kept in played. A clip is playing until its length has passed
	/// (for ever while it loops) or Stop.
	/// </summary>
	public class AudioSource : Behaviour
	{
		private bool playing;
		private float playStart;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;

		/// <summary>Every clip played here, by Play or PlayOneShot, in order; for a host to read.</summary>
		public readonly List<AudioClip> played = new List<AudioClip>();

		public bool isPlaying
		{
			get { return this.playing && (this.loop || Time.time < this.playStart + (this.clip != null ? this.clip.length : 0f)); }
		}

		public void Play()
		{
			this.playing = true;
			this.playStart = Time.time;
			this.played.Add(this.clip);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			this.played.Add(clip);
		}

		public void Stop()
		{
			this.playing = false;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	/// <summary>Nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
