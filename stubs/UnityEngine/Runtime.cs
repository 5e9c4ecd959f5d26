// Stand-in for the engine's runtime services: Time (simulated frames), Random, Debug (prints),
// Application (paths from GAME_DATA_PATH and GAME_PERSISTENT_DATA_PATH), PlayerPrefs (a text file in
// persistentDataPath) and the SceneManagement scene loader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }

		public static float realtimeSinceStartup
		{
			// This stub returns simulated time, the same as Time.time. Unity returns real elapsed
			// seconds, which keep counting whatever the frame time or time scale.
			get { return time; }
		}

		internal static void Advance(float dt)
		{
			deltaTime = dt;
			time += dt;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
		}
	}

	public static class Random
	{
		static System.Random _random = new System.Random();

		/// <summary>The int range leaves out max.</summary>
		public static int Range(int min, int max)
		{
			return max <= min ? min : _random.Next(min, max);
		}

		/// <summary>The float range holds both ends.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * (_random.Next(0, (1 << 24) + 1) / (float)(1 << 24));
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			EngineLoop.Print("[log] " + message);
		}

		public static void LogWarning(object message)
		{
			EngineLoop.Print("[warning] " + message);
		}
	}

	public enum RuntimePlatform
	{
		IPhonePlayer,
		LinuxPlayer
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			// This stub always returns LinuxPlayer. Unity reports the platform the player actually
			// runs on.
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static string dataPath
		{
			get { return Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "./Assets"); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		/// <summary>The folder is made on first use, as the engine always has it.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH") ?? "./PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> _values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, int> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int eq = line.LastIndexOf('=');
							if (eq > 0)
							{
								_values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
							}
						}
					}
				}
				return _values;
			}
		}

		internal static void Unload()
		{
			_values = null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture)));
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single
	}

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static Scene _active;
		static string _pending;

		/// <summary>Raised after a load has cleared the old scene: the host builds the new one here.</summary>
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return _active;
		}

		/// <summary>Takes effect at the start of the next frame.</summary>
		public static void LoadScene(string sceneName)
		{
			_pending = sceneName;
		}

		internal static void LoadPending()
		{
			if (_pending == null)
			{
				return;
			}
			string sceneName = _pending;
			_pending = null;
			foreach (GameObject root in EngineLoop.Roots.ToArray())
			{
				if (!root._keptOnLoad)
				{
					root.DestroyNow();
				}
			}
			_active.name = sceneName;
			EngineLoop.Print("[scene] " + sceneName);
			sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
		}

		internal static void ResetScenes()
		{
			_pending = null;
			_active = new Scene();
			sceneLoaded = null;
		}
	}
}
