using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen (prefab LoadingCustom). It survives the scene change and is removed by the
/// next scene's GameSceneManager once that scene's images are loaded.
/// </summary>
public class Loading : MonoBehaviour
{
	public string _nextSceneName;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		SceneManager.LoadScene(_nextSceneName);
	}
}
