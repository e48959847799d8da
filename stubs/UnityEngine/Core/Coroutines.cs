// Stand-in for Unity's engine API: coroutine yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>
	/// A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int waitFrame = int.MinValue;
		internal float resumeTime;
		internal bool endOfFrame;
		internal Func<bool> waitUntil;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// A yield instruction that holds the coroutine while keepWaiting is true (checked once a frame).
	/// </summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return this.keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	/// <summary>
	/// A scene load in progress: done at the end of the frame in which it was asked (while allowSceneActivation).
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;

		public bool allowSceneActivation = true;

		public bool isDone
		{
			get { return this.done; }
		}

		public float progress
		{
			get { return this.done ? 1f : this.allowSceneActivation ? 0f : 0.9f; }
		}
	}
}
