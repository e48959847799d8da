// Stand-in for Unity's engine API: MonoBehaviour (script messages, coroutines).
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Base of game scripts. The engine sends Awake, OnEnable, Start, Update, OnDisable, OnDestroy and
	/// OnLevelWasLoaded by name, public or not; an IEnumerator Start runs as a coroutine.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutines(this, c => c.routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.StopCoroutines(this, c => c == routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, c => true);
		}
	}
}
