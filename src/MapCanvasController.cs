/*
 * Drives the map screen: it loads both role models, switches between them with a sliding toggle,
 * and tints each role's level buttons from the saved passed-level count. ShowModel loads ballet,
 * then hiphop, then selects the role stored in GameManager. Each selection repositions the models,
 * shows that role's button group, slides the toggle and then reveals the next level's button. A
 * block view covers input during loading, switching and scene changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapCanvasController : GameUICanvas
{
    [Space]
    public RectTransform _switchImage;

    [Space]
    public Transform _modelParent;
    ModelHandler _ballet;
    ModelHandler _hiphop;
    [Space]
    public GameObject _balletBtn, _hiphopBtn;

    public ParticleSystem _showEntryParticle;

    /// <summary>
    /// A hidden model rests at _waitPos; the other two are the local positions each model takes
    /// while its role is shown.
    /// </summary>
    Vector3 _waitPos = new Vector3(2000f, 2000f);
    Vector3 _balletPos = new Vector3(-1.9f, -4.26f);
    Vector3 _hiphopPos = new Vector3(-1.39f, -3.9f);

    public enum SelectRole
    {
        Ballet,
        Hiphop,
    }
    SelectRole _selectRole;

    public override void Init()
    {
        base.Init();
        InitBtnEnabled(_balletBtn.GetComponent<RectTransform>(), GameManager.Instance.GetDataValue(GameManager.RoleType.Ballet, GameManager.ROLE_DATA.PASSED_LEVEL));
        InitBtnEnabled(_hiphopBtn.GetComponent<RectTransform>(), GameManager.Instance.GetDataValue(GameManager.RoleType.Hiphop, GameManager.ROLE_DATA.PASSED_LEVEL));
        GameManager.Instance.SaveRoleData();
    }

    /// <summary>
    /// Child i of btnParent counts as unlocked when i &lt; passedLevel: with passedLevel 2 and four
    /// children, children 0 and 1 turn white and 2 and 3 grey. Every Image child takes the color,
    /// but only the one named "Btn" has raycasts switched, so locked buttons ignore clicks.
    /// </summary>
    public void InitBtnEnabled(RectTransform btnParent, int passedLevel)
    {
        Color colorEnabled = new Color(1f, 1f, 1f, 1f);
        Color colorDisable = new Color(0.31f, 0.31f, 0.31f, 1f);
        for (int index = 0; index < btnParent.childCount; index++)
        {
            RectTransform btnChild = btnParent.GetChild(index).GetComponent<RectTransform>();
            bool enabled = index < passedLevel;
            Color color = enabled ? colorEnabled : colorDisable;
            for (int childIndex = 0; childIndex < btnChild.childCount; childIndex++)
            {
                var childImage = btnChild.GetChild(childIndex).GetComponent<Image>();
                if (null != childImage)
                {
                    childImage.color = color;
                    if ("Btn" == childImage.gameObject.name)
                    {
                        childImage.raycastTarget = enabled;
                    }
                }
            }
        }
    }

    public void ShowEntry()
    {
        RectTransform btnParent;
        int passed;
        if (_selectRole == SelectRole.Ballet)
        {
            btnParent = _balletBtn.GetComponent<RectTransform>();
            passed = GameManager.Instance.GetDataValue(GameManager.RoleType.Ballet, GameManager.ROLE_DATA.PASSED_LEVEL);
        }
        else
        {
            btnParent = _hiphopBtn.GetComponent<RectTransform>();
            passed = GameManager.Instance.GetDataValue(GameManager.RoleType.Hiphop, GameManager.ROLE_DATA.PASSED_LEVEL);
        }
        // passed is also the index of the next level's button; once every child is passed there is
        // nothing new to reveal.
        if (passed >= btnParent.childCount)
        {
            return;
        }
        Color colorEnabled = new Color(1f, 1f, 1f, 1f);
        Color colorDisable = new Color(0.31f, 0.31f, 0.31f, 1f);
        
        // The button is set grey and faded to white over 1.2 s with the particle placed on it; the
        // OnStart handler is attached to each Image child's tween, so the particle and sound are
        // started once per image.
        var btnChild = btnParent.GetChild(passed).GetComponent<RectTransform>();
        _showEntryParticle.GetComponent<RectTransform>().anchoredPosition = btnChild.anchoredPosition;
        for (int childIndex = 0; childIndex < btnChild.childCount; childIndex++)
        {
            Image childImage = btnChild.GetChild(childIndex).GetComponent<Image>();
            if (null != childImage)
            {
                childImage.color = colorDisable;
                childImage.DOColor(colorEnabled, 1.2f).OnStart(()=>
                {
                    _showEntryParticle.Play();
                    AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
                });
                if ("Btn" == childImage.gameObject.name)
                {
                    childImage.raycastTarget = true;
                }
            }
        }
    }

    public void ShowModel(CallbackType.CallbackV callback = null)
    {
        ShowBlockView();
        // Models load one after another: hiphop only begins once ballet's makeup, clothes and
        // default animation are set up.
        _ballet = InitModel(GameManager.RoleType.Ballet, 1f, () => 
        {
            _hiphop = InitModel(GameManager.RoleType.Hiphop, 1f, () =>
            {

                // _selectRole is first set to the opposite role so the guard in SelectBallet or
                // SelectHiphop does not return early.
                if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
                {
                    _selectRole = SelectRole.Hiphop;
                    SelectBallet();
                }
                else
                {
                    _selectRole = SelectRole.Ballet;
                    SelectHiphop();
                }

                // The block view is lifted here without waiting for the switch slide, whose
                // completion also calls HideBlockView.
                HideBlockView();
                if (null != callback)
                {
                    callback();
                }
            });
        });
    }

    /// <summary>
    /// Instantiates the prefab at ModelFull/&lt;role&gt;, copies the prefab name to drop Unity's
    /// (Clone) suffix, and parks it at _waitPos until selected. The callback runs after the
    /// handler's Init finishes and its default animation has started.
    /// </summary>
    ModelHandler InitModel(GameManager.RoleType roleType, float scale, CallbackType.CallbackV callback)
    {
        string path = string.Format("ModelFull/{0}", roleType.ToString());
        var resObj = Resources.Load<GameObject>(path);
        var modelObj = GameObject.Instantiate(resObj);

        modelObj.transform.SetParent(_modelParent);
        modelObj.name = resObj.name;
        modelObj.transform.localPosition = _waitPos;
        modelObj.transform.localScale = new Vector3(scale, scale, 1f);

        var modelHandler = modelObj.GetComponent<ModelHandler>();
        modelHandler.Init(() =>
        {
            modelHandler.DoDefaultAnim();
            callback();
        });
        return modelHandler;
    }

    /// <summary>
    /// The block view shown here is lifted by the Select method once the switch slide completes.
    /// </summary>
    public void OnClickSwitchRole()
    {
        ShowBlockView();
        if (_selectRole == SelectRole.Ballet)
        {
            SelectHiphop();
        }
        else
        {
            SelectBallet();
        }
    }

    /// <summary>
    /// DOKill stops any slide still running so rapid clicks do not stack tweens; a killed tween
    /// does not complete, so only the newest slide's callback runs.
    /// </summary>
    void MoveSwitch(float toX, CallbackType.CallbackV callback)
    {
        _switchImage.DOKill();
        _switchImage.DOAnchorPosX(toX, 0.2f).SetEase(Ease.Linear).OnComplete(()=> 
        {
            callback();
        });
    }

    /// <summary>
    /// Makes Ballet the active role in GameManager, shows its model and buttons, hides the others,
    /// then slides the switch to x = -49; returns at once if Ballet is already selected.
    /// </summary>
    void SelectBallet()
    {
        if(_selectRole == SelectRole.Ballet)
        {
            return;
        }

        GameManager.Instance.Role = GameManager.RoleType.Ballet;
        _selectRole = SelectRole.Ballet;

        _ballet.transform.localPosition = _balletPos;
        _hiphop.transform.localPosition = _waitPos;
        _balletBtn.SetActive(true);
        _hiphopBtn.SetActive(false);

        float toX = -49f;
        MoveSwitch(toX, ()=> 
        {
            ShowEntry();
            HideBlockView();
        });
    }

    /// <summary>
    /// Mirror of SelectBallet for Hiphop, sliding the switch to x = 51.
    /// </summary>
    void SelectHiphop()
    {
        if (_selectRole == SelectRole.Hiphop)
        {
            return;
        }
        GameManager.Instance.Role = GameManager.RoleType.Hiphop;
        _selectRole = SelectRole.Hiphop;

        _ballet.transform.localPosition = _waitPos;
        _hiphop.transform.localPosition = _hiphopPos;
        _balletBtn.SetActive(false);
        _hiphopBtn.SetActive(true);

        float toX = 51f;
        MoveSwitch(toX, () =>
        {
            ShowEntry();
            HideBlockView();
        });
    }

    #region btn event
    /// <summary>
    /// Each module button blocks input and instantiates the LoadingCustom prefab with the scene it
    /// will load: SceneLevel1 here, SceneLevel2 to SceneLevel6 for the handlers below in order.
    /// </summary>
    public void OnClickMakeup()
    {
        ShowBlockView();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneLevel1";
    }

    public void OnClickDressup()
    {
        ShowBlockView();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneLevel2";
    }

    public void OnClickStageDesign()
    {
        ShowBlockView();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneLevel3";
    }

    public void OnClickSkillPractice()
    {
        ShowBlockView();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneLevel4";
    }

    public void OnClickDoctor()
    {
        ShowBlockView();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneLevel5";
    }

    public void OnClickGym()
    {
        ShowBlockView();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneLevel6";
    }
    #endregion
}
