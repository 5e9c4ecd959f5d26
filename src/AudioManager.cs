/*
 * Plays audio through AudioSources that are children of one persistent object, made the first time
 * Instance is used. Background music has one source and remembers its path, so asking again for
 * the track that is playing does nothing. Effects reuse any pooled source that has stopped, and
 * add one only when all are busy. Voices share a single source, so each voice cuts off the last.
 * PlayMusic makes a fresh source per call and keys it by a GUID for StopMusicByGUID. Each play
 * method returns early while GameManager.DebugMute is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the background music, sound effects, voices and looping tracks. Nothing plays while
/// GameManager.DebugMute is set.
/// </summary>
public class AudioManager : MonoBehaviour
{
	static AudioManager _instance = null;
	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("AudioManager");
				// DontDestroyOnLoad keeps this object, and every source parented to it, across
				// scene loads.
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<AudioManager>();
			}
			return _instance;
		}
	}

	AudioSource _bgMusic;
	string _bgMusicPath;
	AudioSource _voice;
	List<AudioSource> _listEffect = new List<AudioSource>();
	Dictionary<string, AudioSource> _dicMusic = new Dictionary<string, AudioSource>();

	AudioSource NewSource()
	{
		GameObject obj = new GameObject("AudioSource");
		obj.transform.SetParent(transform);
		return obj.AddComponent<AudioSource>();
	}

	AudioClip LoadClip(string path)
	{
		AudioClip clip = Resources.Load<AudioClip>(path);
		if (null == clip)
		{
			Debug.LogWarning("missing audio " + path);
		}
		return clip;
	}

	/// <summary>
	/// One music track at a time; the same track keeps playing unless isRestart.
	/// </summary>
	public void PlayBgMusic(string path, bool isLoop = true, bool isRestart = false)
	{
		if (GameManager.DebugMute)
		{
			return;
		}
		if (null == _bgMusic)
		{
			_bgMusic = NewSource();
		}
		// The request is skipped only while the same track is still playing, so a non-looping
		// track that has ended starts again.
		if (path == _bgMusicPath && _bgMusic.isPlaying && !isRestart)
		{
			return;
		}
		AudioClip clip = LoadClip(path);
		if (null == clip)
		{
			return;
		}
		// The path is stored only after the clip loads, so a missing clip leaves the current track
		// playing.
		_bgMusicPath = path;
		_bgMusic.Stop();
		_bgMusic.clip = clip;
		_bgMusic.loop = isLoop;
		_bgMusic.Play();
	}

	public void PlaySoundEffect(AudioClip clip, float volume = 1f, float delay = 0f)
	{
		if (GameManager.DebugMute)
		{
			return;
		}
		if (null == clip)
		{
			Debug.LogWarning("missing audio clip");
			return;
		}
		// The pool grows to the most effects ever playing at once, and its sources are never
		// removed.
		AudioSource source = _listEffect.Find(item => !item.isPlaying);
		if (null == source)
		{
			source = NewSource();
			_listEffect.Add(source);
		}
		source.clip = clip;
		source.volume = volume;
		source.loop = false;
		source.PlayDelayed(delay);
	}

	/// <summary>
	/// A voice stops the voice still playing.
	/// </summary>
	public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f, bool isVoice = false)
	{
		if (GameManager.DebugMute)
		{
			return;
		}
		AudioClip clip = LoadClip(path);
		if (null == clip)
		{
			return;
		}
		if (!isVoice)
		{
			PlaySoundEffect(clip, volume, delay);
			return;
		}
		if (null == _voice)
		{
			_voice = NewSource();
		}
		_voice.Stop();
		_voice.clip = clip;
		_voice.volume = volume;
		_voice.PlayDelayed(delay);
	}

	/// <summary>
	/// Returns the id that StopMusicByGUID takes, or an empty string when nothing plays.
	/// </summary>
	public string PlayMusic(AudioClip clip, float volume, bool isLoop, bool isVoice)
	{
		if (GameManager.DebugMute || null == clip)
		{
			return string.Empty;
		}
		if (isVoice && null != _voice)
		{
			// This stops the voice source, but the clip plays on its own new source, so a later
			// voice will not stop it.
			_voice.Stop();
		}
		AudioSource source = NewSource();
		source.clip = clip;
		source.volume = volume;
		source.loop = isLoop;
		source.Play();
		string id = Guid.NewGuid().ToString();
		// Each call makes a new GUID, so Add does not collide. A source that is never stopped
		// stays in the dictionary.
		_dicMusic.Add(id, source);
		return id;
	}

	public void StopMusicByGUID(string id)
	{
		AudioSource source;
		// An unknown id, or the empty string returned while muted, finds nothing, so the call does
		// nothing.
		if (_dicMusic.TryGetValue(id, out source))
		{
			_dicMusic.Remove(id);
			source.Stop();
			Destroy(source.gameObject);
		}
	}
}
