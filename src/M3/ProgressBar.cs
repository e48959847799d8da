/*
 * Shows a value from 0 to 1 by setting the fill image's horizontal scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
	public class ProgressBar : MonoBehaviour 
	{
		public Image					fillImage;
		[SerializeField, HideInInspector]
		private float					value = 1.0f;

		public float					GetValue(){ return value; }
		public void						SetValue( float value )
		{
			// Input is clamped, so 1.5 becomes 1 and -0.2 becomes 0. An unchanged value returns
			// early without touching the image.
			value = Mathf.Min(Mathf.Max(value, 0f), 1f);
			if( this.value == value )
				return;

			this.value = value;
			Vector3 scale = fillImage.rectTransform.localScale;
			scale.x = value;
			fillImage.rectTransform.localScale = scale;
		}
	}
}
