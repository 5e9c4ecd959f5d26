/*
 * Runs the opening scene: it initialises the canvas, enters the story screen without an ad, then
 * shows the models. UI buttons appear once the models are ready, and leaving goes through a
 * loading prefab to SceneMap.
 */
using DG.Tweening;
using UnityEngine;

public class SceneOpeningManager : GameSceneManager
{
    [Space]
    public OpeningCanvasController _canvasController;

    protected override void Init()
    {
        _canvasController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        bool isShowAd = false;
        // Enters the story screen, with no ad, before the intro starts.
        EnterModule(GameManager.ScreenName("noncore_story"), isShowAd);
        ShowIntroStory();
    }

    // Animation.
    protected override void StartIntroStory()
    {
        base.StartIntroStory();
        // The intro goes straight on to StartGame.
        StartGame();
    }

    protected override void StartGame()
    {
        base.StartGame();

        StartCoroutine(PlayOnEnterEffectByDelay(0.1f));
        _canvasController.ShowModel(() =>
        {
            // Buttons appear only after all three models are ready.
            _canvasController.SetUIBtnShow(true);
        });
    }

    protected override void ToNextScene()
    {
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        // Set right after creation; the loader is expected to read it.
        loading._nextSceneName = "SceneMap";
    }
}
