/*
 * Copies this object's position onto the target. This happens every frame in the editor, and in
 * play mode only at Awake when runOnce is set.
 */
using UnityEngine;

namespace M3
{
	[ExecuteInEditMode]
	public class TransformAnchor : MonoBehaviour 
	{
		public Transform 		target;
		public bool				runOnce;

		void Awake () 
		{
			if( null == target )
				return;

			target.position = transform.position;
		}
		
		void Update () 
		{
			if( null == target )
				return;

			if( Application.isPlaying && runOnce )
				return;

			target.position = transform.position;
		}
	}
}
