// Stand-in for the engine's player loop (not engine API): EngineLoop.Tick runs one simulated frame —
// pending scene load, Start, Update, coroutines, Invoke, tweens, components' own updates,
// end-of-frame coroutines and destroys. Messages are found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> Roots = new List<GameObject>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour target, string method, float time)> _invokes = new List<(MonoBehaviour, string, float)>();

		/// <summary>Where the stand-ins print what the game does (audio, animations, logs).</summary>
		public static TextWriter Out = Console.Out;

		static int FrameCount { get; set; }

		public static void Print(string line)
		{
			Out.WriteLine(line);
		}

		/// <summary>As in the engine, a script's exception is printed and the frame goes on.</summary>
		internal static void Report(Exception e)
		{
			Print("[exception] " + e);
		}

		/// <summary>Clears every scene object, asset, tween, timer and loaded preference, for a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject root in Roots.ToArray())
			{
				root.DestroyNow();
			}
			Roots.Clear();
			_destroyQueue.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			Resources.Clear();
			DG.Tweening.DOTween.Clear();
			SceneManagement.SceneManager.ResetScenes();
			PlayerPrefs.Unload();
			Time.Reset();
			FrameCount = 0;
		}

		/// <summary>Runs frames of 1/30 s for the given simulated seconds.</summary>
		public static void Run(float seconds, float frame = 1f / 30f)
		{
			int frames = Mathf.Max(1, (int)Math.Round(seconds / frame));
			for (int i = 0; i < frames; i++)
			{
				Tick(frame);
			}
		}

		public static void Tick(float deltaTime)
		{
			Time.Advance(deltaTime);
			FrameCount++;
			SceneManagement.SceneManager.LoadPending();

			List<MonoBehaviour> behaviours = StartPending();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb._started && mb && mb.isActiveAndEnabled)
				{
					// Tick sends only Update by name here; Unity also calls FixedUpdate and
					// LateUpdate on scripts during a frame.
					Messages.Send(mb, "Update");
				}
			}

			ResumeCoroutines(false);
			foreach (var call in _invokes.Where(i => i.time <= Time.time).ToList())
			{
				_invokes.Remove(call);
				if (call.target)
				{
					Messages.Send(call.target, call.method);
				}
			}
			DG.Tweening.DOTween.Update(deltaTime);
			foreach (GameObject root in Roots.ToArray())
			{
				foreach (Component c in root.GetComponentsInChildren<Component>())
				{
					if (c && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
					{
						c.EngineUpdate(deltaTime);
					}
				}
			}
			ResumeCoroutines(true);

			foreach (Object obj in _destroyQueue.ToArray())
			{
				Object.DestroyImmediate(obj);
			}
			_destroyQueue.Clear();
		}

		/// <summary>
		/// Sends Start to the active behaviours that have not had it, as the engine does before a frame's
		/// updates and input; returns the active behaviours.
		/// </summary>
		public static List<MonoBehaviour> StartPending()
		{
			var behaviours = new List<MonoBehaviour>();
			foreach (GameObject root in Roots.ToArray())
			{
				behaviours.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
			}
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb._started && mb && mb.isActiveAndEnabled)
				{
					mb._started = true;
					Messages.Send(mb, "Start");
				}
			}
			return behaviours;
		}

		internal static void QueueDestroy(Object obj)
		{
			_destroyQueue.Add(obj);
		}

		/// <summary>Sends Awake to every component under go that has just become active.</summary>
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				if (!mb._awoken)
				{
					mb._awoken = true;
					Messages.Send(mb, "Awake");
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				Activate(child.gameObject);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine(owner);
			coroutine.Stack.Push(routine);
			_coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void Invoke(MonoBehaviour target, string method, float delay)
		{
			_invokes.Add((target, method, Time.time + delay));
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (c.Done || !c.Owner || !c.Owner.gameObject.activeInHierarchy)
				{
					c.Done = true;
					_coroutines.Remove(c);
					continue;
				}
				object wait = c.Waiting;
				bool ready;
				if (wait is WaitForEndOfFrame)
				{
					ready = endOfFrame;
				}
				else if (wait is WaitForSeconds seconds)
				{
					ready = !endOfFrame && Time.time >= seconds.Until;
				}
				else if (wait is Coroutine other)
				{
					ready = !endOfFrame && other.Done;
				}
				else
				{
					// Any other yielded value waits exactly one frame in this stub. In Unity,
					// yielding an AsyncOperation waits until that operation finishes.
					ready = !endOfFrame && c.StartedFrame < FrameCount;
				}
				if (ready)
				{
					Step(c);
				}
			}
		}

		static void Step(Coroutine c)
		{
			c.StartedFrame = FrameCount;
			while (c.Stack.Count > 0)
			{
				IEnumerator top = c.Stack.Peek();
				bool next;
				try
				{
					next = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					c.Stack.Clear();
					break;
				}
				if (!next)
				{
					c.Stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					c.Stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds seconds)
				{
					seconds.Until = Time.time + seconds.Seconds;
				}
				c.Waiting = current;
				return;
			}
			c.Done = true;
			_coroutines.Remove(c);
		}
	}

	public class Coroutine
	{
		internal readonly MonoBehaviour Owner;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Waiting;
		internal bool Done;
		internal int StartedFrame;

		internal Coroutine(MonoBehaviour owner)
		{
			Owner = owner;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	public class WaitForSeconds
	{
		internal readonly float Seconds;
		internal float Until;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	/// <summary>Sends messages by name to a behaviour, public or private, most derived first.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			if (_cache.TryGetValue((type, name, argCount), out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			}
			_cache[(type, name, argCount)] = found;
			return found;
		}

		internal static void Send(MonoBehaviour target, string name, params object[] args)
		{
			MethodInfo method = Find(target.GetType(), name, args.Length);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				EngineLoop.Report(e.InnerException);
			}
		}
	}
}
