/*
 * Connects level 6 to the base scene lifecycle. Init prepares the canvas with its UI buttons
 * hidden. Once loading is removed, it starts role-specific music and the intro story. StartGame
 * loads the model, waits four seconds, then shows the buttons and starts the minigame. ToNextScene
 * records the level as passed and loads the map.
 */
using Utils;

using UnityEngine;
using DG.Tweening;

public class SceneLevel6Manager : GameSceneManager
{
	[Space]
	public Level6CanvasController _canvasController;

	public override void ActionBeforePreload()
	{
		base.ActionBeforePreload();
	}

	/// <summary>
	/// init assets
	/// </summary>
	protected override void Init()
	{
		_canvasController.Init();
		_canvasController.SetUIBtnShow(false);
	}

	protected override void OnLoadingRemoved()
	{
		// init music
		string bgMusicName = string.Empty;
		if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
		{
			bgMusicName = "BgMusic/Ballet/1";
		}
		else
		{
			bgMusicName = "BgMusic/Hiphop/2";
		}

		AudioManager.Instance.PlayBgMusic(bgMusicName);

		// enter module
		bool isShowAd = false;
		EnterModule(GameManager.ScreenName("level6"), isShowAd);

		// init story ui
		ShowSimulateBanner();

		ShowIntroStory();
	}

	protected override void StartIntroStory()
	{
		base.StartIntroStory();

		CheckSceneLock(_canvasController.GetComponent<RectTransform>());
	}

	// comic story complete call back fun
	protected override void StartGame()
	{
		base.StartGame();

		StartCoroutine(PlayOnEnterEffectByDelay(0.1f));

		// init ui
		_canvasController.InitModel(() =>
		{
			Sequence startSequence = DOTween.Sequence();
			// Buttons and the minigame start 4 s after the model reports ready.
			startSequence.AppendInterval(4.0f);
			startSequence.AppendCallback(() =>
			{
				_canvasController.SetUIBtnShow(true);
				_canvasController.StartGame();
			});
		});
	}

	protected override void ToNextScene()
	{
		// Stored progress is only raised to 6 when it is 6 or lower, so a higher value is kept.
		if (GameManager.Instance.RolePassedLevelIndex <= 6)
		{
			GameManager.Instance.RolePassedLevelIndex = 6;
		}

		Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));

		// The loading screen reads this field to know which scene to open next.
		loading._nextSceneName = "SceneMap";
	}
}
