// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): a plain in-memory scene graph whose messages are sent by name, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a._destroyed;
			bool bNull = b is null || b._destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !(o is null) && !o._destroyed;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && _destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original);
		}

		/// <summary>The object goes at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj)
			{
				EngineLoop.QueueDestroy(obj);
			}
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (obj is GameObject go)
			{
				go.DestroyNow();
			}
			else if (obj is Component c && c)
			{
				c.DestroyNow();
			}
			else if (!(obj is null))
			{
				obj._destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go)
			{
				// A child object's root is kept here instead of the child. Unity keeps only root
				// objects, or components on root objects, and for a child it just logs a warning.
				go.transform.root.gameObject._keptOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var result = new List<T>();
			foreach (GameObject root in EngineLoop.Roots.ToArray())
			{
				if (root.activeSelf)
				{
					result.AddRange(root.GetComponentsInChildren<T>());
				}
			}
			return result.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _keptOnLoad;
		[NonSerialized] internal bool _isAsset;
		[NonSerialized] bool _activeSelf = true;
		[NonSerialized] Transform _transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components.Contains(typeof(RectTransform));
			_transform = rect ? new RectTransform() : new Transform();
			_transform.gameObject = this;
			_components.Add(_transform);
			EngineLoop.Roots.Add(this);
			foreach (Type type in components)
			{
				if (type != typeof(RectTransform) && type != typeof(Transform))
				{
					AddComponent(type);
				}
			}
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || _destroyed)
				{
					return false;
				}
				Transform parent = _transform._parent;
				return parent == null ? !_isAsset : parent.gameObject.activeInHierarchy;
			}
		}

		internal void SetActiveSilently(bool value)
		{
			_activeSelf = value;
		}

		public void SetActive(bool value)
		{
			_activeSelf = value;
			EngineLoop.Activate(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			_components.Add(component);
			EngineLoop.Activate(this);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T t && c)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
		}

		public T[] GetComponents<T>()
		{
			return _components.Where(c => c).OfType<T>().ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var result = new List<T>();
			Collect(this, result, includeInactive);
			return result.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> result, bool includeInactive)
		{
			if (!includeInactive && !go._activeSelf)
			{
				return;
			}
			result.AddRange(go.GetComponents<T>());
			foreach (Transform child in go._transform._children.ToArray())
			{
				Collect(child.gameObject, result, includeInactive);
			}
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour mb && c)
				{
					if (value == null)
					{
						Messages.Send(mb, methodName);
					}
					else
					{
						Messages.Send(mb, methodName, value);
					}
				}
			}
		}

		internal void DestroyNow()
		{
			if (_destroyed)
			{
				return;
			}
			foreach (Transform child in _transform._children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component c in _components.ToArray())
			{
				c.DestroyNow();
			}
			_transform.SetParent(null);
			EngineLoop.Roots.Remove(this);
			_destroyed = true;
		}
	}

	public class Component : Object
	{
		[NonSerialized] GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
			internal set { _gameObject = value; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return _gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null)
		{
			_gameObject.SendMessage(methodName, value);
		}

		/// <summary>Called each frame by EngineLoop while the object is active (and enabled).</summary>
		internal virtual void EngineUpdate(float deltaTime)
		{
		}

		internal virtual void DestroyNow()
		{
			if (_destroyed)
			{
				return;
			}
			if (this is MonoBehaviour mb && mb._awoken)
			{
				Messages.Send(mb, "OnDestroy");
			}
			_gameObject._components.Remove(this);
			_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			// Only the flag changes in this stub. In Unity, toggling enabled on an active object
			// also sends OnEnable or OnDisable.
			set { m_Enabled = value; }
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _awoken;
		[NonSerialized] internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.Invoke(this, methodName, time);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height = 8f)
		{
		}
	}
}
