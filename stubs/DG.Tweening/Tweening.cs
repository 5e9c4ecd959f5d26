// Stand-in for the DOTween package (DG.Tweening): real tweens advanced each frame by EngineLoop —
// sequences (Append, Join, AppendInterval, AppendCallback), eases, loops, relative and From tweens,
// OnStart and OnComplete, and DOKill by target. Start values are read when a tween starts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InSine,
		OutQuad,
		InBack,
		OutBack
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum RotateMode
	{
		Fast,
		WorldAxisAdd,
		LocalAxisAdd
	}

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool isRelative;
		internal bool isFrom;
		internal TweenCallback onStart;
		internal TweenCallback onComplete;
		internal bool inSequence;
		internal bool started;
		internal bool killed;
		internal float position;

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		/// <summary>Moves the playhead to time; returns true when the tween has completed.</summary>
		internal bool Goto(float time)
		{
			if (killed)
			{
				return true;
			}
			if (!started)
			{
				started = true;
				Startup();
				onStart?.Invoke();
				if (killed)
				{
					return true;
				}
			}
			position = Math.Min(time, FullDuration);
			bool done = position >= FullDuration;
			float local;
			if (duration <= 0f)
			{
				local = 1f;
			}
			else if (done)
			{
				local = loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f;
			}
			else
			{
				int loop = (int)(position / duration);
				local = (position - loop * duration) / duration;
				if (loopType == LoopType.Yoyo && loop % 2 == 1)
				{
					local = 1f - local;
				}
			}
			Render(local);
			if (done && !killed)
			{
				killed = true;
				onComplete?.Invoke();
			}
			return done;
		}

		internal abstract void Startup();
		internal abstract void Render(float local);
	}

	public class Tweener : Tween
	{
		readonly Func<float[]> _getter;
		readonly Action<float[]> _setter;
		readonly float[] _endValue;
		float[] _from;
		float[] _to;

		internal Tweener(object target, Func<float[]> getter, Action<float[]> setter, float[] endValue, float duration)
		{
			this.target = target;
			_getter = getter;
			_setter = setter;
			_endValue = endValue;
			this.duration = duration;
			DOTween.Add(this);
		}

		internal override void Startup()
		{
			float[] current = _getter();
			float[] end = isRelative ? current.Select((v, i) => v + _endValue[i]).ToArray() : _endValue;
			// From reads its start values only when the tween first updates, so the target stays
			// put until then. DOTween's From sends the target to the from value at once.
			_from = isFrom ? end : current;
			_to = isFrom ? current : end;
		}

		internal override void Render(float local)
		{
			float t = Eases.Evaluate(ease, local);
			_setter(_from.Select((v, i) => v + (_to[i] - v) * t).ToArray());
		}
	}

	public class Sequence : Tween
	{
		readonly List<(float at, Tween tween, TweenCallback callback)> _items = new List<(float, Tween, TweenCallback)>();
		float _lastStart;
		readonly HashSet<int> _fired = new HashSet<int>();

		internal Sequence()
		{
			ease = Ease.Linear;
			DOTween.Add(this);
		}

		public Sequence Append(Tween tween)
		{
			_lastStart = duration;
			return Insert(duration, tween);
		}

		public Sequence Join(Tween tween)
		{
			return Insert(_lastStart, tween);
		}

		public Sequence Insert(float atPosition, Tween tween)
		{
			tween.inSequence = true;
			_items.Add((atPosition, tween, null));
			duration = Math.Max(duration, atPosition + tween.FullDuration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			_items.Add((duration, null, callback));
			return this;
		}

		internal override void Startup()
		{
		}

		/// <summary>Sequences run linear time: each nested tween gets the part of it that has passed.</summary>
		internal override void Render(float local)
		{
			// The sequence's own ease is never applied here, since local is used as linear time.
			// DOTween eases a sequence's timeline.
			float time = duration <= 0f ? 0f : local * duration;
			if (position >= FullDuration)
			{
				time = duration;
			}
			for (int i = 0; i < _items.Count && !killed; i++)
			{
				var item = _items[i];
				if (time < item.at || _fired.Contains(i) && item.callback != null)
				{
					continue;
				}
				if (item.callback != null)
				{
					_fired.Add(i);
					item.callback();
				}
				else if (!item.tween.killed)
				{
					item.tween.Goto(time - item.at);
				}
			}
		}
	}

	static class Eases
	{
		internal static float Evaluate(Ease ease, float t)
		{
			const float s = 1.70158f;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.InBack:
					return t * t * ((s + 1f) * t - s);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((s + 1f) * t + s) + 1f;
				default:
					return t * (2f - t);
			}
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> _tweens = new List<Tween>();

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		internal static void Add(Tween tween)
		{
			_tweens.Add(tween);
		}

		internal static void Clear()
		{
			_tweens.Clear();
		}

		/// <summary>Advances every tween that is not inside a sequence; called once a frame by EngineLoop.</summary>
		internal static void Update(float deltaTime)
		{
			foreach (Tween tween in _tweens.ToArray())
			{
				if (tween.inSequence || tween.killed)
				{
					_tweens.Remove(tween);
					continue;
				}
				float time = tween.started ? tween.position + deltaTime : 0f;
				try
				{
					if (tween.Goto(time))
					{
						_tweens.Remove(tween);
					}
				}
				catch (Exception e)
				{
					tween.killed = true;
					EngineLoop.Report(e);
				}
			}
		}

		internal static int Kill(object target)
		{
			int count = 0;
			foreach (Tween tween in _tweens.ToArray())
			{
				if (!tween.inSequence && !tween.killed && ReferenceEquals(tween.target, target))
				{
					tween.killed = true;
					count++;
				}
			}
			return count;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			t.isRelative = isRelative;
			return t;
		}

		public static T From<T>(this T t) where T : Tweener
		{
			t.isFrom = true;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		static float[] V3(Vector3 v)
		{
			return new[] { v.x, v.y, v.z };
		}

		static float[] C(Color c)
		{
			return new[] { c.r, c.g, c.b, c.a };
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, () => V3(target.localScale), v => target.localScale = new Vector3(v[0], v[1], v[2]), V3(endValue), duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, () => V3(target.localPosition), v => target.localPosition = new Vector3(v[0], v[1], v[2]), V3(endValue), duration);
		}

		/// <summary>Every mode turns the local euler angles; LocalAxisAdd adds to them.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Tweener t = new Tweener(target, () => V3(target.localEulerAngles), v => target.localEulerAngles = new Vector3(v[0], v[1], v[2]), V3(endValue), duration);
			// Fast only lerps the euler angles, with no shortest path, and WorldAxisAdd adds in
			// local axes here. DOTween takes the shortest turn for Fast and uses world axes for
			// WorldAxisAdd.
			t.isRelative = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
			return t;
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			return new Tweener(target, () => new[] { target.anchoredPosition.x, target.anchoredPosition.y },
				v => target.anchoredPosition = new Vector2(v[0], v[1]), new[] { endValue.x, endValue.y }, duration);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			return new Tweener(target, () => new[] { target.anchoredPosition.x },
				v => target.anchoredPosition = new Vector2(v[0], target.anchoredPosition.y), new[] { endValue }, duration);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return new Tweener(target, () => new[] { target.anchoredPosition.y },
				v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v[0]), new[] { endValue }, duration);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return new Tweener(target, () => C(target.color), v => target.color = new Color(v[0], v[1], v[2], v[3]), C(endValue), duration);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return new Tweener(target, () => new[] { target.color.a }, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v[0]), new[] { endValue }, duration);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return new Tweener(target, () => new[] { target.fillAmount }, v => target.fillAmount = v[0], new[] { Mathf.Clamp01(endValue) }, duration);
		}

		/// <summary>Types endValue out letter by letter.</summary>
		public static Tweener DOText(this Text target, string endValue, float duration)
		{
			Tweener t = new Tweener(target, () => new[] { 0f }, v => target.text = endValue.Substring(0, Math.Min(endValue.Length, (int)Math.Round(v[0]))),
				new[] { (float)endValue.Length }, duration);
			t.ease = Ease.Linear;
			return t;
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			// complete is ignored in this stub, so killed tweens stay where they are. DOTween's
			// DOKill(true) first jumps them to their end.
			return DOTween.Kill(target);
		}
	}
}
