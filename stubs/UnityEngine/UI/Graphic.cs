// Part of a stand-in for Unity's engine API: UnityEngine.UI graphics (Graphic, Text, Image).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Something drawn on a canvas. Nothing is drawn here; the values are kept for the game and a host to read.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		public bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform
		{
			get { return this.transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		private string value = "";

		public virtual string text
		{
			get { return this.value; }
			set { this.value = value ?? ""; }
		}
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}
}
