// Test helper: a game run through the host's runner, in its own temporary data folders, with the
// few blank PNG and WAV files a test needs.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class Play : IDisposable
	{
		readonly string _root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		readonly StringWriter _out = new StringWriter();
		GameRunner _runner;

		public Play()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", System.IO.Path.Combine(_root, "Assets"));
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", System.IO.Path.Combine(_root, "Persistent"));
			GameManager.DebugMute = false;
			GameManager.AllLevelPass = false;
		}

		public string PersistentPath
		{
			get { return Application.persistentDataPath; }
		}

		/// <summary>Starts the scene fresh; it loads on the first frame, so progress can be set before.</summary>
		public Play Start(string scene)
		{
			_runner = new GameRunner(_out);
			_runner.Start(scene);
			return this;
		}

		/// <summary>Runs host commands and returns what they printed.</summary>
		public string Do(params string[] commands)
		{
			int from = _out.GetStringBuilder().Length;
			foreach (string command in commands)
			{
				_runner.Execute(command);
			}
			return _out.ToString().Substring(from);
		}

		public static GameObject Find(string path)
		{
			Transform found = GameRunner.Find<Transform>(path);
			return found == null ? null : found.gameObject;
		}

		public static T Find<T>(string path) where T : Component
		{
			GameObject go = Find(path);
			return go == null ? null : go.GetComponent<T>();
		}

		/// <summary>Writes a PNG under StreamingAssets, one colour.</summary>
		public void Png(string url, Color color, int width = 4, int height = 4)
		{
			var texture = new Texture2D(width, height);
			texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
			string file = System.IO.Path.Combine(Application.streamingAssetsPath, url);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
			File.WriteAllBytes(file, texture.EncodeToPNG());
		}

		public void Png(params string[] urls)
		{
			foreach (string url in urls)
			{
				Png(url, Color.white);
			}
		}

		/// <summary>Writes a silent 8-bit mono wave file under Resources.</summary>
		public void Wav(string path, float seconds)
		{
			int samples = (int)(seconds * 8000);
			string file = System.IO.Path.Combine(Application.dataPath, "Resources", path + ".wav");
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
			using (var writer = new BinaryWriter(File.Create(file)))
			{
				writer.Write("RIFF".ToCharArray());
				writer.Write(36 + samples);
				writer.Write("WAVEfmt ".ToCharArray());
				writer.Write(16);
				writer.Write((short)1);
				writer.Write((short)1);
				writer.Write(8000);
				writer.Write(8000);
				writer.Write((short)1);
				writer.Write((short)8);
				writer.Write("data".ToCharArray());
				writer.Write(samples);
				writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
			}
		}

		public void Dispose()
		{
			PluginManager.Instance.SetPurchased(GameManager.Instance.KEY_FULL, false);
			EngineLoop.Reset();
			if (Directory.Exists(_root))
			{
				Directory.Delete(_root, true);
			}
		}
	}
}
