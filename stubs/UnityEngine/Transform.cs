// Stand-in for the engine's Transform and RectTransform: local position, scale and rotation in a
// parent/child tree; a RectTransform's anchoredPosition is its local x and y.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get { return _parent == null ? this : _parent.root; }
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		/// <summary>Local values are kept whatever the worldPositionStays flag says.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (_parent != null)
			{
				_parent._children.Remove(this);
			}
			else
			{
				EngineLoop.Roots.Remove(gameObject);
			}
			_parent = newParent;
			if (newParent != null)
			{
				newParent._children.Add(this);
			}
			else if (!gameObject._isAsset && !gameObject._destroyed)
			{
				EngineLoop.Roots.Add(gameObject);
			}
			EngineLoop.Activate(gameObject);
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		public void SetAsLastSibling()
		{
			// A root object stays where it is in this stub. Unity moves a root to the end of its
			// scene's root order.
			if (_parent != null)
			{
				_parent._children.Remove(this);
				_parent._children.Add(this);
			}
		}

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current._children.Find(c => c.gameObject.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
