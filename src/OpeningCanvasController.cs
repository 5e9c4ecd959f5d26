/*
 * Builds the opening screen, where an MC and two dancer models, Ballet and Hiphop, are shown and
 * the player picks one. ShowModel loads the three models one after another, each inside the
 * previous one's ready callback. Each model is first parked away from its target spot and moved
 * back only once all three are ready, so none appears alone. A timed tween sequence then plays the
 * MC story with voice-over and pops in each dancer's tip. The select methods store the chosen role
 * on GameManager and move the highlight area.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OpeningCanvasController : GameUICanvas
{
    [Space]
    public Transform _modelParent;

    public BaseModelHandler _mc;
    private ModelHandler _ballet;
    private ModelHandler _hiphop;

    public AudioClip _mcVO;

    [Space]
    public Transform _selectArea;

    public RectTransform _tipBallet;
    public RectTransform _tipHiphop;

    /// <summary>
    /// Subtracted when a model is created and added back when all three are ready; e.g. Ballet sits
    /// at (-2003.02, -2003.93) until it returns to (-3.02, -3.93).
    /// </summary>
    Vector3 _preloadWaitOffset = new Vector3(2000, 2000, 0);

    public override void Init()
    {
        base.Init();

        // The tips start hidden at scale zero so the sequence in ShowModel can grow them to full
        // size.
        _tipBallet.localScale = Vector3.zero;
        _tipHiphop.localScale = Vector3.zero;
    }

    public void ShowModel(CallbackType.CallbackV callback = null)
    {
        // Ballet is created only after MC is ready, and Hiphop only after Ballet, so the innermost
        // callback runs once all three are ready.
        _mc = InitModel(
            "MC",
            new Vector3(0, -1.86f, 0),
            0.6f,
            () =>
            {
                _ballet = InitModel(
                    "Ballet",
                    new Vector3(-3.02f, -3.93f, 0),
                    0.8f,
                    () =>
                    {
                        _hiphop = InitModel(
                            "Hiphop",
                            new Vector3(0.57f, -3.73f, 0),
                            0.8f,
                            () =>
                            {
                                // The dancers get a higher sort order than the MC.
                                _mc.SetOrderInLayer(10);
                                _ballet.SetOrderInLayer(20);
                                _hiphop.SetOrderInLayer(20);

                                // Move position from preload wait offset to real.
                                _ballet.transform.localPosition += _preloadWaitOffset;
                                _hiphop.transform.localPosition += _preloadWaitOffset;
                                _mc.transform.localPosition += _preloadWaitOffset;

                                // Start MC role story.
                                _mc.PlayAnimation("huxi", null);

                                _ballet.DoDefaultAnim();
                                _hiphop.DoDefaultAnim();

                                // Steps fire at 0.5 s (MC story and voice-over), 1.0 s (Ballet tip
                                // and animation) and 1.5 s (Hiphop tip and animation).
                                Sequence seq = DOTween.Sequence();
                                seq.AppendInterval(0.5f);
                                seq.AppendCallback(() =>
                                {
                                    _mc.PlayAnimation(
                                        "story",
                                        () =>
                                        {
                                            // Returns the MC to the idle loop once the story clip
                                            // ends.
                                            _mc.PlayAnimation("huxi", null);
                                        }
                                    );
                                    AudioManager.Instance.PlaySoundEffect(
                                        _mcVO,
                                        1f,
                                        0f
                                    );
                                });
                                seq.AppendInterval(0.5f);
                                seq.AppendCallback(() =>
                                {
                                    _tipBallet.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
                                    _ballet.PlayAnimation("am7", () =>
                                    {
                                        _ballet.DoDefaultAnim();
                                    });
                                });
                                seq.AppendInterval(0.5f);
                                seq.AppendCallback(() =>
                                {
                                    _tipHiphop.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
                                    _hiphop.PlayAnimation("hiphop_2", () =>
                                    {
                                        _hiphop.DoDefaultAnim();
                                    });
                                });

                                // Invoked right after the sequence is built, not when it finishes,
                                // so the caller does not wait for the 1.5 s intro.
                                if (callback != null)
                                    callback.Invoke();
                            }
                        ).GetComponent<ModelHandler>();
                    }
                ).GetComponent<ModelHandler>();
            }
        );
    }

    /// <summary>
    /// Loads the prefab from Resources under ModelFull by role name and scales only x and y. The
    /// callback is handed to the handler's Init, so it runs whenever that handler reports ready.
    /// </summary>
    BaseModelHandler InitModel(string roleName, Vector3 pos, float scale, CallbackType.CallbackV callback)
    {
        string path = string.Format("ModelFull/{0}", roleName);
        GameObject modelPref = Resources.Load<GameObject>(path);

        // Create model at preload wait position.
        GameObject model = Instantiate(modelPref);
        model.transform.SetParent(_modelParent);
        model.name = modelPref.name;
        // Placed at the wait position; ShowModel adds the offset back later.
        model.transform.localPosition = pos - _preloadWaitOffset;
        model.transform.localScale = new Vector3(scale, scale, 1);

        // Set callback.
        BaseModelHandler modelHandler = model.GetComponent<BaseModelHandler>();
        modelHandler.Init(() => { callback.Invoke(); });

        return modelHandler;
    }

    public void SelectBallet()
    {
        // Both select methods show the next button and overwrite the stored role, so the last pick
        // wins.
        ShowBtnNext();
        GameManager.Instance.Role = GameManager.RoleType.Ballet;

        // Moves the selection highlight under the Ballet dancer.
        _selectArea.localPosition = new Vector3(-1.53f, -3.37f, 0);
    }

    public void SelectHiphop()
    {
        ShowBtnNext();
        GameManager.Instance.Role = GameManager.RoleType.Hiphop;

        _selectArea.localPosition = new Vector3(1.5f, -3.37f, 0);
    }
}
