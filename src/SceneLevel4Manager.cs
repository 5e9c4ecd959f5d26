/*
 * Drives a scene on top of GameSceneManager: the canvas is initialised with its UI buttons hidden,
 * and background music chosen by role starts when loading is removed. When the game starts, the
 * models are built, and then the scene enters the practice, match or result step chosen by
 * _startStep. Leaving raises the passed-level index to at least 4 and loads SceneMap.
 */
using UnityEngine;

public class SceneLevel4Manager : GameSceneManager
{
    [Space]
    public Level4CanvasController _canvasController;
    public enum START_STEP
    {
        PRACTICE,
        MATCH,
        RESULT
    }

    /// <summary>
    /// Entry step applied once the models are ready; defaults to PRACTICE.
    /// </summary>
    public START_STEP _startStep = START_STEP.PRACTICE;

    public override void ActionBeforePreload()
    {
        base.ActionBeforePreload();
        _canvasController.InitPreload();
    }

    protected override void Init()
    {
        _canvasController.Init ();
        _canvasController.SetUIBtnShow (false);
    }

    protected override void OnLoadingRemoved ()
    {
        if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
        {
            AudioManager.Instance.PlayBgMusic("BgMusic/Ballet/1", true, true);
        }
        else
        {
            AudioManager.Instance.PlayBgMusic("BgMusic/Hiphop/5", true, true);
        }

        bool isShowAd = false;
        EnterModule(GameManager.ScreenName("level4"), isShowAd);

        ShowSimulateBanner();
        ShowIntroStory();
    }

    protected override void StartIntroStory()
    {
        base.StartIntroStory();
        CheckSceneLock(_canvasController.GetComponent<RectTransform>());
    }

    protected override void StartGame ()
	{
		base.StartGame ();
        StartCoroutine(PlayOnEnterEffectByDelay(0.1f));

        _canvasController.SetUIBtnShow (true);

        // The step branch runs only from InitModel's callback, after the models exist.
        _canvasController.InitModel(() =>
        {
            if (_startStep == START_STEP.PRACTICE)
            {
                _canvasController.SetShowBench(true);
            }
            else if (_startStep == START_STEP.MATCH)
            {
                _canvasController.StartMatch();
            }
            else if (_startStep == START_STEP.RESULT)
            {
                _canvasController.ShowResult();
            }
        });

        if (GameManager.Instance._showRateUsOnMap)
        {
            GameManager.Instance._showRateUsOnMap = false;
            _buttonManager.RateUsOnClick();
        }
    }

    protected override void ToNextScene ()
	{
        // Never lowers progress: a stored 6 stays 6, while 2 becomes 4.
        if (GameManager.Instance.RolePassedLevelIndex <= 4)
        {
            GameManager.Instance.RolePassedLevelIndex = 4;
        }

        var loading = GameObject.Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneMap";
    }
}
