// Stand-in for the engine's events (UnityEngine.Events, UnityEditor.Events.UnityEventTools) and the
// pointer interfaces of UnityEngine.EventSystems. Persistent listeners are what the editor saves in a
// scene or prefab: Instantiate copies them, rebound to the clone; runtime listeners are not copied.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		internal class PersistentCall
		{
			public Object target;
			public string methodName;
			public bool hasIntArgument;
			public int intArgument;
		}

		[SerializeField] internal List<PersistentCall> _persistentCalls = new List<PersistentCall>();

		protected void InvokePersistent(object[] dynamicArgs)
		{
			foreach (PersistentCall call in _persistentCalls.ToArray())
			{
				if (!call.target)
				{
					continue;
				}
				object[] args = call.hasIntArgument ? new object[] { call.intArgument } : dynamicArgs;
				MethodInfo method = Messages.Find(call.target.GetType(), call.methodName, args.Length);
				try
				{
					method.Invoke(call.target, args);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] UnityAction _runtime;

		/// <summary>
		/// Unlike Unity's UnityEvent, the events here have no RemoveListener or RemoveAllListeners,
		/// so a runtime listener stays as long as the event object does.
		/// </summary>
		public void AddListener(UnityAction call)
		{
			_runtime += call;
		}

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			_runtime?.Invoke();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] UnityAction<T0> _runtime;

		public void AddListener(UnityAction<T0> call)
		{
			_runtime += call;
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			_runtime?.Invoke(arg0);
		}
	}
}

namespace UnityEditor.Events
{
	using UnityEngine;
	using UnityEngine.Events;

	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call)
		{
			Add(unityEvent, call, false, 0);
		}

		public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
		{
			Add(unityEvent, call, true, argument);
		}

		static void Add(UnityEventBase unityEvent, Delegate call, bool hasInt, int argument)
		{
			unityEvent._persistentCalls.Add(new UnityEventBase.PersistentCall
			{
				target = (Object)call.Target,
				methodName = call.Method.Name,
				hasIntArgument = hasInt,
				intArgument = argument
			});
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}

	/// <summary>
	/// Only position is kept, and it can be made with no EventSystem; Unity's PointerEventData
	/// takes one in its constructor and carries many more fields, such as delta and button.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}
