// Stand-in for Unity's engine API: Transform (hierarchy and a plain position model: world = parent's + local).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Place of a GameObject in the hierarchy. Positions add up the parents' positions (no rotation or scale math).
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue;
		Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
		}

		internal virtual Vector3 LocalPos
		{
			get { return this.localPositionValue; }
			set { this.localPositionValue = value; }
		}

		internal virtual void CopyFrom(Transform other)
		{
			this.localPositionValue = other.localPositionValue;
			this.localScaleValue = other.localScaleValue;
		}

		public Vector3 localPosition
		{
			get { return this.LocalPos; }
			set { this.LocalPos = value; }
		}

		public Vector3 position
		{
			get { return this.parentTransform == null ? this.LocalPos : this.parentTransform.position + this.LocalPos; }
			set { this.LocalPos = this.parentTransform == null ? value : value - this.parentTransform.position; }
		}

		public Vector3 localScale
		{
			get { return this.localScaleValue; }
			set { this.localScaleValue = value; }
		}

		public void Translate(Vector3 translation)
		{
			this.position += translation;
		}

		public void Translate(float x, float y, float z)
		{
			this.Translate(new Vector3(x, y, z));
		}

		public Transform parent
		{
			get { return this.parentTransform; }
			set { this.SetParent(value, true); }
		}

		public Transform root
		{
			get { return this.parentTransform == null ? this : this.parentTransform.root; }
		}

		public void SetParent(Transform parent)
		{
			this.SetParent(parent, true);
		}

		/// <summary>Moves this under parent (null: a root); worldPositionStays keeps the world position.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == this.parentTransform)
				return;
			Vector3 world = this.position;
			bool wasActive = this.gameObject.activeInHierarchy;
			this.parentTransform?.children.Remove(this);
			this.parentTransform = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
				this.position = world;
			Engine.ActiveChanged(this.gameObject, wasActive);
		}

		public int childCount
		{
			get { return this.children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here, where
			// Unity throws a UnityException for a child out of bounds.
			return this.children[index];
		}

		/// <summary>A child by name, or by a path "a/b" of names down from this transform.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return this.Find(name);
		}

		public int GetSiblingIndex()
		{
			return this.parentTransform == null ? Engine.Roots().IndexOf(this) : this.parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub, unlike Unity, which reorders root
			// objects in the scene with this call.
			if (this.parentTransform == null)
				return;
			List<Transform> list = this.parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public IEnumerator GetEnumerator()
		{
			return this.children.ToArray().GetEnumerator();
		}

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform child in this.children.ToArray())
			{
				foreach (Transform t in child.SelfAndDescendants())
					yield return t;
			}
		}
	}
}
