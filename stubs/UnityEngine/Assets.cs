// Stand-in for the engine's assets: Resources (registered prefabs and assets, .wav audio from
// <dataPath>/Resources), audio clips and sources that print what plays, and the Animator, a small
// player that sends each clip's events by name as simulated time passes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		/// <summary>Registers an asset; a GameObject becomes a prefab, out of every scene.</summary>
		public static void Add(string path, Object asset)
		{
			if (asset is GameObject go)
			{
				go.transform.SetParent(null);
				EngineLoop.Roots.Remove(go);
				go._isAsset = true;
			}
			_assets[path] = asset;
		}

		internal static void Clear()
		{
			_assets.Clear();
		}

		public static T Load<T>(string path) where T : Object
		{
			if (_assets.TryGetValue(path, out Object asset))
			{
				if (asset is T found)
				{
					return found;
				}
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
				{
					return go.GetComponent<T>();
				}
				return null;
			}
			// Unity loads audio only from assets imported ahead of time; this stub reads a .wav
			// file from disk at load time and keeps nothing from it but its length.
			if (typeof(T) == typeof(AudioClip))
			{
				AudioClip clip = AudioClip.ReadWav(Path.Combine(Application.dataPath, "Resources", path + ".wav"));
				if (clip != null)
				{
					clip.name = path;
					_assets[path] = clip;
				}
				return clip as T;
			}
			return null;
		}
	}

	public class AudioClip : Object
	{
		float _length;

		public float length
		{
			get { return _length; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, _length = lengthSamples / (float)frequency };
		}

		/// <summary>Reads a RIFF wave file's length; null when the file is missing or not a wave file.</summary>
		internal static AudioClip ReadWav(string file)
		{
			if (!File.Exists(file))
			{
				return null;
			}
			byte[] data = File.ReadAllBytes(file);
			if (data.Length < 12 || System.Text.Encoding.ASCII.GetString(data, 0, 4) != "RIFF")
			{
				return null;
			}
			int byteRate = 0;
			for (int pos = 12; pos + 8 <= data.Length;)
			{
				string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
				int size = BitConverter.ToInt32(data, pos + 4);
				if (id == "fmt ")
				{
					byteRate = BitConverter.ToInt32(data, pos + 16);
				}
				else if (id == "data" && byteRate > 0)
				{
					return new AudioClip { _length = Math.Min(size, data.Length - pos - 8) / (float)byteRate };
				}
				pos += 8 + size + (size & 1);
			}
			return null;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		[NonSerialized] float _startTime = -1f;
		[NonSerialized] bool _printed = true;

		public bool isPlaying
		{
			get
			{
				if (_startTime < 0f || clip == null || Time.time < _startTime)
				{
					return false;
				}
				return loop || Time.time < _startTime + clip.length;
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			if (clip == null)
			{
				return;
			}
			_startTime = Time.time + delay;
			_printed = false;
			if (delay <= 0f)
			{
				PrintPlay();
			}
		}

		public void Stop()
		{
			_startTime = -1f;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (!_printed && _startTime >= 0f && Time.time >= _startTime)
			{
				PrintPlay();
			}
		}

		void PrintPlay()
		{
			_printed = true;
			EngineLoop.Print(string.Format("[audio] {0}{1}", clip.name, loop ? " (loop)" : ""));
		}
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public bool isLooping;
		readonly List<AnimationEvent> _events = new List<AnimationEvent>();

		public AnimationEvent[] events
		{
			get { return _events.ToArray(); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			_events.Add(evt);
		}
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		[NonSerialized] AnimationClip _clip;
		[NonSerialized] float _time;
		[NonSerialized] int _playCount;

		public string CurrentClipName
		{
			get { return _clip == null ? null : _clip.name; }
		}

		/// <summary>Starts the clip of that name at normalizedTime; an unknown name warns and plays nothing.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			// Unity's default normalizedTime is negative infinity, which leaves a state that is
			// already playing at its current time; here the default is 0, so every call restarts
			// the clip from its start.
			_playCount++;
			_clip = runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == stateName);
			if (_clip == null)
			{
				Debug.LogWarning(string.Format("Animator on {0}: no state {1}", name, stateName));
				return;
			}
			_time = normalizedTime * _clip.length;
			EngineLoop.Print(string.Format("[anim] {0}: {1}", transform.parent == null ? name : transform.parent.name, stateName));
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (_clip == null)
			{
				return;
			}
			int play = _playCount;
			float from = _time;
			float to = _time + deltaTime;
			while (true)
			{
				float end = Math.Min(to, _clip.length);
				foreach (AnimationEvent evt in _clip.events.OrderBy(e => e.time))
				{
					if (evt.time >= from && evt.time < end || evt.time == _clip.length && end >= _clip.length && from < _clip.length)
					{
						gameObject.SendMessage(evt.functionName);
						if (play != _playCount || _clip == null)
						{
							return;
						}
					}
				}
				if (to < _clip.length)
				{
					_time = to;
					return;
				}
				// Once a clip that does not loop ends, the stub forgets it and CurrentClipName
				// turns null, while Unity's Animator stays in that state on its last frame.
				if (!_clip.isLooping || _clip.length <= 0f)
				{
					_time = _clip.length;
					_clip = null;
					return;
				}
				to -= _clip.length;
				from = 0f;
			}
		}
	}
}
