/*
 * Builds and stages the two main dancers, their backup teams and the MC for a dance-off level, and
 * drives camera framing, animations, voice lines and audience effects. Every model is loaded from
 * Resources by name, parented under _modelParent and parked at _waitPos; the staging methods then
 * move the needed ones into view. Setup is chained through callbacks: InitMain must finish before
 * ShowMatchModel or the role animation methods dereference _ballet and _hiphop. InitTeam fills the
 * four NPC fields, and _mc exists only once ShowMatchToResultAudience has run InitMC. _model
 * records whichever main dancer matches the player's current role.
 */
using DG.Tweening;
using UnityEngine;

public class Level4ViewController : MonoBehaviour
{
    /// <summary>
    /// The Focus methods pan and zoom this transform; FocusViewPart reads its x scale to decide
    /// whether a tween is needed.
    /// </summary>
    public Transform _view;
    public Transform _modelParent;

    /// <summary>
    /// Main dancer matching GameManager.Instance.Role, set inside the InitBallet or InitHiphop
    /// callback; GetSelectRole returns it as-is, so it is null before then.
    /// </summary>
    private ModelHandler _model;

    [Header("Ballet")]
    private ModelHandler _ballet;
    private ModelHandler _balletNpc1;
    private ModelHandler _balletNpc2;
    [Header("Hiphop")]
    private ModelHandler _hiphop;
    private ModelHandler _hiphopNpc1;
    private ModelHandler _hiphopNpc2;

    [Header("MC")]
    public AudioClip _mcVOMatchDone;
    public AudioClip _mcVOShowScore;
    public AudioClip _mcVO3;
    public AudioClip _mcVO2;
    public AudioClip _mcVO1;
    public AudioClip _mcVOYouLose;
    public AudioClip _mcVOYouWin;
    private BaseModelHandler _mc;

    [Space]
    public Transform _audience;
    public AudioClip _cheerSound;

    /// <summary>
    /// Parking position for models that are not on stage; InitModel puts every new model here, and
    /// the staging methods move unused ones back to it.
    /// </summary>
    private Vector3 _waitPos = new Vector3(2000f, 2000f, 0f);

    /// <summary>
    /// InitModel applies these to x and y; team NPCs use the value minus 0.02, so 0.6 becomes 0.58.
    /// </summary>
    private float _balletScale = 0.6f;
    private float _hiphopScale = 0.6f;
    private float _mcScale = 0.45f;

    /// <summary>
    /// Loads the ballet dancer and then the hiphop dancer; hiphop loading starts only from ballet's
    /// ready callback, so callback runs once both are initialised.
    /// </summary>
    public void InitMain(CallbackType.CallbackV callback)
    {
        InitBallet(() =>
        {
            InitHiphop(() =>
            {
                callback();
            });
        });
    }

    /// <summary>
    /// Loads both backup pairs, ballet first; callback fires only after the fourth NPC's dressup
    /// has completed.
    /// </summary>
    public void InitTeam(CallbackType.CallbackV callback)
    {
        InitTeamBallet(() =>
        {
            InitTeamHiphop(() =>
            {
                callback();
            });
        });
    }

    private void InitBallet(CallbackType.CallbackV callback)
    {
        _ballet = InitRole(GameManager.RoleType.Ballet, true, _balletScale, () =>
        {
            // Layer 20 draws the main dancer above the team NPCs, which are set to 10.
            _ballet.SetOrderInLayer(20);
            if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
            {
                // Only the player's own role is moved on stage here; the other main dancer stays
                // at _waitPos.
                _ballet.transform.localPosition = new Vector3(-1.12f, -2.65f, 0f);
                _model = _ballet;
            }

            callback();
        });
    }

    private void InitTeamBallet(CallbackType.CallbackV callback)
    {
        // NPCs are created with isInitDefault false, so ModelHandler.Init is not run; makeup and
        // dressup values set their look, and the second NPC is created only after the first one's
        // dressup completes.
        _balletNpc1 = InitRole(GameManager.RoleType.Ballet, false, _balletScale - 0.02f);
        _balletNpc1.InitMakeup(700, 1, 7, 1, 2, 1);
        _balletNpc1.InitDressup(6, 5, 6, 6, 1, () =>
        {
            _balletNpc2 = InitRole(GameManager.RoleType.Ballet, false, _balletScale - 0.02f);
            _balletNpc2.InitMakeup(600, 6, 7, 6, 2, 1);
            _balletNpc2.InitDressup(1, 2, 1, 7, 1, () =>
            {
                // Layer and idle animation are applied to both NPCs together, once both are
                // dressed.
                _balletNpc1.SetOrderInLayer(10);
                _balletNpc1.DoDefaultAnim();
                _balletNpc2.SetOrderInLayer(10);
                _balletNpc2.DoDefaultAnim();

                callback();
            });
        });
    }

    private void InitHiphop(CallbackType.CallbackV callback)
    {
        _hiphop = InitRole(GameManager.RoleType.Hiphop, true, _hiphopScale, () =>
        {
            _hiphop.SetOrderInLayer(20);
            if (GameManager.Instance.Role == GameManager.RoleType.Hiphop)
            {
                _hiphop.transform.localPosition = new Vector3(-0.77f, -2.5f, 0f);
                _model = _hiphop;
            }

            callback();
        });
    }

    private void InitTeamHiphop(CallbackType.CallbackV callback)
    {
        _hiphopNpc1 = InitRole(GameManager.RoleType.Hiphop, false, _hiphopScale - 0.02f);
        _hiphopNpc1.InitMakeup(202, 2, 2, 2, 2, 2);
        _hiphopNpc1.InitDressup(2, 2, 0, 8, 2, () =>
        {
            _hiphopNpc2 = InitRole(GameManager.RoleType.Hiphop, false, _hiphopScale - 0.02f);
            _hiphopNpc2.InitMakeup(303, 6, 3, 3, 3, 3);
            _hiphopNpc2.InitDressup(3, 3, 3, 3, 3, () =>
            {
                _hiphopNpc1.SetOrderInLayer(10);
                _hiphopNpc1.DoDefaultAnim();
                _hiphopNpc2.SetOrderInLayer(10);
                _hiphopNpc2.DoDefaultAnim();

                callback();
            });
        });
    }

    /// <summary>
    /// Needs InitMain and InitTeam to have completed, because all six fields are dereferenced
    /// without null checks. Places the chosen role's dancer front-centre with its two NPCs on
    /// either side and parks the other troupe; any role other than Ballet takes the hiphop layout.
    /// </summary>
    public void ShowMatchModel(GameManager.RoleType roleType)
    {
        if (roleType == GameManager.RoleType.Ballet)
        {
            _ballet.transform.localPosition = new Vector3(-1.12f, -3.58f, 0f);
            _balletNpc1.transform.localPosition = new Vector3(-2.83f, -2.34f, 0f);
            _balletNpc2.transform.localPosition = new Vector3(0.59f, -2.34f, 0f);
            _hiphop.transform.localPosition = _waitPos;
            _hiphopNpc1.transform.localPosition = _waitPos;
            _hiphopNpc2.transform.localPosition = _waitPos;
        }
        else
        {
            _ballet.transform.localPosition = _waitPos;
            _balletNpc1.transform.localPosition = _waitPos;
            _balletNpc2.transform.localPosition = _waitPos;
            _hiphop.transform.localPosition = new Vector3(-0.77f, -3.37f, 0f);
            _hiphopNpc1.transform.localPosition = new Vector3(-2.1f, -2.19f, 0f);
            _hiphopNpc2.transform.localPosition = new Vector3(0.62f, -2.19f, 0f);
        }
    }

    /// <summary>
    /// Needs _mc from InitMC. Puts the MC in the centre with ballet on the left and hiphop on the
    /// right, then parks whichever NPCs exist, skipping null ones.
    /// </summary>
    public void ShowResultModel()
    {
        _mc.transform.localPosition = new Vector3(-0.03f, -1.3f, 0f);
        _ballet.transform.localPosition = new Vector3(-2.84f, -3.36f, 0f);
        _hiphop.transform.localPosition = new Vector3(0.82f, -3.15f, 0f);

        var hideRoles = new ModelHandler[] {_hiphopNpc1, _hiphopNpc2,
                                            _balletNpc1, _balletNpc2};
        foreach (var item in hideRoles)
        {
            if (null != item)
            {
                item.transform.localPosition = _waitPos;
            }
        }
    }

    /// <summary>
    /// Creates a model named after the role enum. With isInitDefault false, nothing is initialised
    /// and callback is ignored, so the caller must set the model up itself, as the team methods do.
    /// </summary>
    private ModelHandler InitRole(GameManager.RoleType roleType, bool isInitDefault, float scale, CallbackType.CallbackV callback = null)
    {
        GameObject obj = InitModel(roleType.ToString(), scale);
        var roleHandler = obj.GetComponent<ModelHandler>();

        if (isInitDefault)
        {
            roleHandler.Init(() =>
            {
                roleHandler.DoDefaultAnim();
                if (null != callback)
                {
                    callback();
                }
            });
        }

        return roleHandler;
    }

    private void InitMC(CallbackType.CallbackV callback = null)
    {
        GameObject obj = InitModel("MC", _mcScale);
        var mc = obj.GetComponent<BaseModelHandler>();
        mc.Init(() =>
        {
            // huxi is the MC's resting animation; PlayMCAnimation also returns to it after every
            // clip.
            mc.PlayAnimation("huxi");
            if (null != callback)
            {
                callback();
            }
        });
        // Code inside the Init callback uses the local mc rather than this field.
        _mc = mc;
    }

    private GameObject InitModel(string roleName, float scale)
    {
        // For example, RoleType.Ballet loads ModelFull/Ballet. The clone is renamed to the
        // prefab's name, dropping the "(Clone)" suffix Unity adds.
        string roleModelPath = string.Format("ModelFull/{0}", roleName);
        var modelPrefab = Resources.Load<GameObject>(roleModelPath);
        var obj = GameObject.Instantiate(modelPrefab);
        obj.transform.SetParent(_modelParent);
        obj.name = modelPrefab.name;
        obj.transform.localPosition = _waitPos;
        // z scale stays 1, so only the 2D size changes.
        obj.transform.localScale = new Vector3(scale, scale, 1f);

        return obj;
    }

    public ModelHandler GetSelectRole()
    {
        return _model;
    }

    /// <summary>
    /// Tweens position and scale of _view together over time seconds. Returns early when the
    /// current x scale already equals the target, so FocusView does nothing while the view is at
    /// scale 1, even if its position is elsewhere.
    /// </summary>
    private void FocusViewPart(Vector3 viewToPos, float viewToScale, float time)
    {
        if (_view.localScale.x == viewToScale)
        {
            return;
        }
        var focusSequence = DOTween.Sequence();
        focusSequence.Append(_view.DOLocalMove(viewToPos, time));
        focusSequence.Join(_view.DOScale(new Vector3(viewToScale, viewToScale, 1f), time));
    }

    /// <summary>
    /// Resets the view to the origin at scale 1.
    /// </summary>
    public void FocusView(float time)
    {
        var viewToPos = Vector3.zero;
        var viewToScale = 1f;

        FocusViewPart(viewToPos, viewToScale, time);
    }

    /// <summary>
    /// Both role branches pan to (0.98, 0.61) at 1.3x zoom.
    /// </summary>
    public void FocusLeft(float time)
    {
        Vector3 viewToPos;
        float viewToScale;
        if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
        {
            viewToPos = new Vector3(0.98f, 0.61f, 0f);
            viewToScale = 1.3f;
        }
        else
        {
            viewToPos = new Vector3(0.98f, 0.61f, 0f);
            viewToScale = 1.3f;
        }

        FocusViewPart(viewToPos, viewToScale, time);
    }

    /// <summary>
    /// Pans to (-0.74, -0.2) at 1.25x for either role; because only the scale is compared, going
    /// from left to right still tweens, since 1.3 differs from 1.25.
    /// </summary>
    public void FocusRight(float time)
    {
        Vector3 viewToPos;
        float viewToScale;
        if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
        {
            viewToPos = new Vector3(-0.74f, -0.2f, 0f);
            viewToScale = 1.25f;
        }
        else
        {
            viewToPos = new Vector3(-0.74f, -0.2f, 0f);
            viewToScale = 1.25f;
        }

        FocusViewPart(viewToPos, viewToScale, time);
    }

    /// <summary>
    /// Returns the clip length from PlayAnimation so callers can time the next step; on finishing,
    /// the dancer falls back to its idle loop before the callback.
    /// </summary>
    public float PlayRoleResultAnimation(GameManager.RoleType roleType, bool isWin, CallbackType.CallbackV callback)
    {
        float time = 0f;
        // Any role other than Ballet is treated as hiphop.
        if (roleType == GameManager.RoleType.Ballet)
        {
            time = _ballet.PlayAnimation((isWin ? "winner" : "loser"), () =>
            {
                _ballet.DoDefaultAnim();
                callback();
            });
        }
        else
        {
            time = _hiphop.PlayAnimation((isWin ? "hiphop_lv6_huanhu" : "hiphop_lv4_shibai"), () =>
            {
                _hiphop.DoDefaultAnim();
                callback();
            });
        }
        return time;
    }

    public float PlayRoleAnimation(GameManager.RoleType roleType, int animIndex, CallbackType.CallbackV callback)
    {
        // Clip name is the prefix plus the index, e.g. Ballet with 3 gives "am3" and Hiphop with 3
        // gives "hiphop_3".
        string animType = roleType == GameManager.RoleType.Ballet ? "am" : "hiphop_";
        var model = roleType == GameManager.RoleType.Ballet ? _ballet : _hiphop;
        string animName = string.Format("{0}{1}", animType, animIndex);
        // Only the main dancer's completion returns to idle and fires callback; the returned time
        // comes from its PlayAnimation.
        float time = model.PlayAnimation(animName, () =>
        {
            model.DoDefaultAnim();
            callback();
        });

        // NPCs play the same clip with no completion callback; the null checks let this run before
        // InitTeam has filled the NPC fields.
        if (roleType == GameManager.RoleType.Ballet)
        {
            if (null != _balletNpc1)
            {
                _balletNpc1.PlayAnimation(animName);
            }
            if (null != _balletNpc2)
            {
                _balletNpc2.PlayAnimation(animName);
            }
        }
        else
        {
            if (null != _hiphopNpc1)
            {
                _hiphopNpc1.PlayAnimation(animName);
            }
            if (null != _hiphopNpc2)
            {
                _hiphopNpc2.PlayAnimation(animName);
            }
        }
        
        return time;
    }

    public float PlayMCAnimation(string animName, CallbackType.CallbackV callback = null)
    {
        // When any MC clip ends, the MC goes back to huxi before the caller's callback runs.
        var time = _mc.PlayAnimation(animName, () =>
        {
            _mc.PlayAnimation("huxi");
            if (null != callback)
            {
                callback();
            }
        });
        // Voice lines are matched on exact animation names; any other name plays only the
        // animation.
        if (animName == "after_pk_1")
        {
            AudioManager.Instance.PlaySoundEffect(_mcVOMatchDone, 1f, 0);
        }
        else if (animName == "after_pk_2")
        {
            AudioManager.Instance.PlaySoundEffect(_mcVOShowScore, 1f, 0);
        }
        else if (animName == "after_pk_6")
        {
            AudioManager.Instance.PlaySoundEffect(_mcVOYouLose, 1f, 0);
        }
        else if (animName == "after_pk_7")
        {
            AudioManager.Instance.PlaySoundEffect(_mcVOYouWin, 1f, 0);
        }
        else if (animName == "after_pk_three")
        {
            AudioManager.Instance.PlaySoundEffect(_mcVO3, 1f, 0);
        }
        else if (animName == "after_pk_two")
        {
            AudioManager.Instance.PlaySoundEffect(_mcVO2, 1f, 0);
        }
        else if (animName == "after_pk_one")
        {
            AudioManager.Instance.PlaySoundEffect(_mcVO1, 1f, 0);
        }
        return time;
    }

    /// <summary>
    /// Loads BgMusic/&lt;role&gt;/1 through 6 (7 is exclusive) and discards the results, so the
    /// clips are read from Resources ahead of playback.
    /// </summary>
    private void PreloadAllBgMusic()
    {
        for (int i = 1; i < 7; i++)
        {
            Resources.Load<AudioClip>(string.Format("BgMusic/{0}/{1}", GameManager.Instance.Role.ToString(), i));
        }
    }

    /// <summary>
    /// Shows the audience shrinking from 2x over 10 s with looping cheer music while the team
    /// loads, and keeps it visible for at least 5 s from the start.
    /// </summary>
    public void ShowPracticeToMatchAudience(CallbackType.CallbackV callback)
    {
        string soundID = string.Empty;
        float time = 0f;
        var showAudienceSequence = DOTween.Sequence();
        showAudienceSequence.AppendCallback(() =>
        {
            _audience.GetComponent<SpriteRenderer>().enabled = true;
            _audience.localScale = new Vector3(2f, 2f, 1f);
            soundID = AudioManager.Instance.PlayMusic(_cheerSound, 1f, true, false);
            _audience.DOScale(Vector3.one, 10f);
            // Real time since startup is used, so the 5 s minimum does not depend on
            // Time.timeScale.
            time = Time.realtimeSinceStartup;
        });
        // Team loading starts 0.1 s after the audience appears.
        showAudienceSequence.AppendInterval(0.1f);
        showAudienceSequence.AppendCallback(() =>
        {
            PreloadAllBgMusic();

            InitTeam(() =>
            {
                var subTime = Time.realtimeSinceStartup - time;
                var closeAudienceSequence = DOTween.Sequence();
                // Pads the display to 5 s: if loading took 1.8 s it waits 3.2 s more; if it took 6
                // s it closes at once.
                if (subTime < 5f)
                {
                    closeAudienceSequence.AppendInterval(5f - subTime);
                }
                closeAudienceSequence.AppendCallback(() =>
                {
                    // The looping cheer is stopped only when PlayMusic returned an id.
                    if (!string.IsNullOrEmpty(soundID))
                    {
                        AudioManager.Instance.StopMusicByGUID(soundID);
                    }
                    // Kills the 10 s shrink tween, which may still be running when the audience is
                    // hidden.
                    _audience.DOKill();
                    _audience.GetComponent<SpriteRenderer>().enabled = false;
                    callback();
                });
            });
        });
    }

    /// <summary>
    /// Cheer plays once as a sound effect. The 3 s shrink starts only after the MC's Init callback,
    /// so callback always follows MC creation.
    /// </summary>
    public void ShowMatchToResultAudience(CallbackType.CallbackV callback)
    {
        var showAudienceSequence = DOTween.Sequence();
        showAudienceSequence.AppendCallback(() =>
        {
            _audience.GetComponent<SpriteRenderer>().enabled = true;
            _audience.localScale = new Vector3(2f, 2f, 1f);
            AudioManager.Instance.PlaySoundEffect(_cheerSound, 1f, 0);
        });
        showAudienceSequence.AppendInterval(0.1f);
        showAudienceSequence.AppendCallback(() =>
        {
            InitMC(() =>
            {
                var closeAudienceSequence = DOTween.Sequence();
                closeAudienceSequence.Append(_audience.DOScale(Vector3.one, 3f));
                closeAudienceSequence.AppendCallback(() =>
                {
                    _audience.GetComponent<SpriteRenderer>().enabled = false;

                    callback();
                });
            });
        });
    }

    /// <summary>
    /// Shrinks the audience from 2x to 1x over showTime, starting 0.1 s in, then hides it and calls
    /// back, about showTime + 0.1 s in all.
    /// </summary>
    public void ShowAudience(float showTime, CallbackType.CallbackV callback)
    {
        var showAudienceSequence = DOTween.Sequence();
        showAudienceSequence.AppendCallback(() =>
        {
            _audience.GetComponent<SpriteRenderer>().enabled = true;
            _audience.localScale = new Vector3(2f, 2f, 1f);
            AudioManager.Instance.PlaySoundEffect(_cheerSound, 1f, 0);
        });
        showAudienceSequence.AppendInterval(0.1f);
        showAudienceSequence.Append(_audience.DOScale(Vector3.one, showTime));
        showAudienceSequence.AppendCallback(() =>
        {
            _audience.GetComponent<SpriteRenderer>().enabled = false;
            callback();
        });
    }

}
