// Stand-in for Unity's engine API: RectTransform (anchors, offsets and size against the parent's rect).
namespace UnityEngine
{
	/// <summary>
	/// A transform for UI, following Unity's layout rules: the local position is the anchor reference point in the
	/// parent's rect plus anchoredPosition; rect size is the anchored part of the parent's size plus sizeDelta.
	/// A parent that is not a RectTransform counts as a rect of size zero.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
		Vector2 pivotValue = new Vector2(0.5f, 0.5f);
		Vector2 sizeDeltaValue = new Vector2(100f, 100f);
		Vector2 anchoredPositionValue;
		float z;

		internal RectTransform()
		{
		}

		Rect ParentRect
		{
			get { return this.parentTransform is RectTransform p ? p.rect : new Rect(); }
		}

		Vector2 AnchorReference
		{
			get
			{
				Rect p = this.ParentRect;
				Vector2 a = this.anchorMinValue + Vector2.Scale(this.anchorMaxValue - this.anchorMinValue, this.pivotValue);
				return p.min + Vector2.Scale(p.size, a);
			}
		}

		internal override Vector3 LocalPos
		{
			get
			{
				Vector2 p = this.AnchorReference + this.anchoredPositionValue;
				return new Vector3(p.x, p.y, this.z);
			}
			set
			{
				this.anchoredPositionValue = (Vector2)value - this.AnchorReference;
				this.z = value.z;
			}
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			if (other is RectTransform r)
			{
				this.anchorMinValue = r.anchorMinValue;
				this.anchorMaxValue = r.anchorMaxValue;
				this.pivotValue = r.pivotValue;
				this.sizeDeltaValue = r.sizeDeltaValue;
				this.anchoredPositionValue = r.anchoredPositionValue;
				this.z = r.z;
			}
		}

		public Vector2 anchorMin
		{
			get { return this.anchorMinValue; }
			set { this.anchorMinValue = value; }
		}

		public Vector2 anchorMax
		{
			get { return this.anchorMaxValue; }
			set { this.anchorMaxValue = value; }
		}

		public Vector2 pivot
		{
			get { return this.pivotValue; }
			set { this.pivotValue = value; }
		}

		public Vector2 sizeDelta
		{
			get { return this.sizeDeltaValue; }
			set { this.sizeDeltaValue = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return this.anchoredPositionValue; }
			set { this.anchoredPositionValue = value; }
		}

		public Vector2 offsetMin
		{
			get { return this.anchoredPositionValue - Vector2.Scale(this.sizeDeltaValue, this.pivotValue); }
			set
			{
				Vector2 offset = value - this.offsetMin;
				this.sizeDeltaValue -= offset;
				this.anchoredPositionValue += Vector2.Scale(offset, Vector2.one - this.pivotValue);
			}
		}

		public Vector2 offsetMax
		{
			get { return this.anchoredPositionValue + Vector2.Scale(this.sizeDeltaValue, Vector2.one - this.pivotValue); }
			set
			{
				Vector2 offset = value - this.offsetMax;
				this.sizeDeltaValue += offset;
				this.anchoredPositionValue += Vector2.Scale(offset, this.pivotValue);
			}
		}

		/// <summary>The rectangle in local space: its size, placed so that the pivot is at the origin.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = Vector2.Scale(this.ParentRect.size, this.anchorMaxValue - this.anchorMinValue) + this.sizeDeltaValue;
				return new Rect(-this.pivotValue.x * size.x, -this.pivotValue.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 s = this.sizeDeltaValue;
			s[i] = size - this.ParentRect.size[i] * (this.anchorMaxValue[i] - this.anchorMinValue[i]);
			this.sizeDeltaValue = s;
		}
	}
}
