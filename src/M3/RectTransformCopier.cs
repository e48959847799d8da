/*
 * Each frame, moves this RectTransform to the target's position and copies the target's width and
 * height. Nothing happens while the target is null.
 */
using UnityEngine;

namespace M3
{
	public class RectTransformCopier : MonoBehaviour 
	{
		public RectTransform 		target;
		private RectTransform		rectTransform;

		protected virtual void Start () 
		{
			rectTransform = (RectTransform)transform;
			Synchronize();
		}
		
		protected virtual void Update () 
		{
			Synchronize();
		}

		private void 		Synchronize()
		{
			if( null == target )
				return;

			transform.position = target.position;
			
			Rect rect = target.rect;
			
			// With both anchors at one point, SetSizeWithCurrentAnchors sets an absolute size
			// rather than one relative to the parent.
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.zero;
			
			rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, rect.width );
			rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, rect.height );
		}
	}
}
