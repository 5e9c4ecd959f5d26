/*
 * Runs the map scene: it prepares the map canvas with its buttons hidden, and once the loading
 * screen is removed enters the map module, shows the banner and the intro story, which goes
 * straight on to StartGame. StartGame loads the role models, then shows the buttons and plays a
 * voice line chosen by the scene the player came from.
 */
using UnityEngine;

public class SceneMapManager : GameSceneManager
{
    [Space]
    public MapCanvasController _canvasController;

    [Space]
    public AudioClip _voFirstToMap;
    public AudioClip _voLevel6ToMap;

    LockManager.SCENE_TYPE _lastSceneType;
    protected override void Init()
    {
        _lastSceneType = GameManager.Instance.LastSceneType;

        _canvasController.Init();
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        // The count flag is off on the first map visit and when full or no-ads unlock is owned.
        bool showCount = true;
        if (GameManager.Instance._firstInMap)
        {
            showCount = false;
        }
        if (LockManager.Instance.IsFullUnlocked() || LockManager.Instance.IsNoAdsUnlocked())
        {
            showCount = false;
        }
        EnterModule(GameManager.ScreenName("map"), showCount);
        ShowSimulateBanner();

        ShowIntroStory();
    }

    protected override void StartIntroStory()
    {
        base.StartIntroStory();
        StartGame();
    }

    protected override void StartGame()
    {
        base.StartGame();

        if (GameManager.Instance._firstInMap)
        {
            GameManager.Instance._firstInMap = false;
        }
        _canvasController.ShowModel( ()=> 
        {
            _canvasController.SetUIBtnShow(true);
            if (_lastSceneType == LockManager.SCENE_TYPE.LOGO)
            {
                AudioManager.Instance.PlaySoundEffect(_voFirstToMap);
            }
            else if (_lastSceneType == LockManager.SCENE_TYPE.LEVEL_6)
            {
                AudioManager.Instance.PlaySoundEffect(_voLevel6ToMap);
            }
        });

        // Opens the rate-us dialog once and clears the flag so it is not shown again on a later
        // visit.
        if (GameManager.Instance._showRateUsOnMap)
        {
            GameManager.Instance._showRateUsOnMap = false;
            _buttonManager.RateUsOnClick();
        }
    }

    protected override void CheckHideShop(GameObject[] arrayLockItem)
    {
        base.CheckHideShop(arrayLockItem);
    }
}
