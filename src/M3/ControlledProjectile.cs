/*
 * Moves this object from where it starts toward endPosition, shaping x and y separately with two
 * animation curves and holding z at zPosition. The trip lasts the straight-line distance divided
 * by speed. The end event fires once, when that time runs out. Outside play mode, Update only
 * copies the transform into the start position, so the gizmo path follows the object as it is
 * dragged in the scene.
 */
using UnityEngine;
using UnityEngine.Events;

namespace M3
{
	[ExecuteInEditMode]
	public class ControlledProjectile : MonoBehaviour
	{
		[System.Serializable]
		public class ControlledProjectileEvent : UnityEvent<ControlledProjectile>
		{ }

		/// <summary>
		/// Forwards code subscriptions to the serialized UnityEvent, so code listeners and
		/// listeners set in the inspector share one list.
		/// </summary>
		public event UnityAction<ControlledProjectile> OnEventReached
		{
			add { onEndReached.AddListener(value); }
			remove { onEndReached.RemoveListener(value); }
		}

		[Header("Dynamic")]
		public Vector3 endPosition;

		[Header("Settings")]
		public float speed;
		public float zPosition = -10f;
		public AnimationCurve curveX;
		public AnimationCurve curveY;
		public Color32 debugColor;

		private Vector3 startPosition;
		private float elapsedTime;
		private float duration;
		private bool hasReachedEnd;

		[SerializeField]
		private ControlledProjectileEvent onEndReached;

		[Header("Debugging")]
		public int debugResolution = 500;

		#region UnityEvents
		private void Start()
		{
			startPosition = transform.position;
			startPosition.z = zPosition;

			elapsedTime = 0f;
			// Example: start (0,0), end (3,4) and speed 5 give a distance of 5, so the trip lasts
			// 1 second.
			duration = Vector3.Distance(startPosition, endPosition) / speed;
		}

		private void Update()
		{
			if (!Application.isPlaying)
			{
				if (startPosition != transform.position)
				{
					startPosition = transform.position;
					startPosition.z = zPosition;
				}
				return;
			}

			if (hasReachedEnd)
				return;

			elapsedTime += Time.deltaTime;
			// Progress climbs from 0 toward 1. On the last frame it can pass 1 before the check
			// below stops any more movement.
			float progress = elapsedTime / duration;

			Vector3 result = transform.position;
			result.x = Mathf.Lerp(startPosition.x, endPosition.x, curveX.Evaluate(progress));
			result.y = Mathf.Lerp(startPosition.y, endPosition.y, curveY.Evaluate(progress));
			result.z = zPosition;
			transform.position = result;

			if (elapsedTime >= duration)
			{
				// The flag is set before listeners run, so the event fires once and every later
				// frame returns early.
				hasReachedEnd = true;
				onEndReached.Invoke(this);
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = debugColor;

			int resolution = debugResolution;
			Vector3 prev = startPosition;
			for (var i = 0; i < resolution; i++)
			{
				// Samples run from 0 up to one step short of 1, so the drawn path stops just
				// before the end point.
				float progress = 1f / resolution * i;
				Vector3 result = new Vector3(Mathf.Lerp(startPosition.x, endPosition.x, curveX.Evaluate(progress)),
											 Mathf.Lerp(startPosition.y, endPosition.y, curveY.Evaluate(progress)),
											 zPosition);

				Gizmos.DrawLine(prev, result);
				prev = result;
			}
		}
		#endregion
	}
}
