/*
 * Tracks a set of target objects that a dragged tool must each stay over until the base area logic
 * reports done. Each finished target is counted, marked with a particle and sound, reported
 * through OnDoneOne with its one-based index, and then deactivated. The hint marker then jumps to
 * a remaining target; after the last one it is hidden and OnDone fires. Once every target is done,
 * each in-area callback returns before reaching the base class.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class ToolScar : CollisionTriggerHandler
{
    public GameObject[] _arrayTarget;
    int _doneCount = 0;

    public Transform _tip;

    public GameObject _targetDoneParticle;
    public AudioClip _targetDoneSound;

    [Space]
    [SerializeField]
    protected UnityEvent _onDone = new UnityEvent();
    public UnityEvent OnDone {
        get { return _onDone; }
    }

    [SerializeField]
    protected CallbackType.UnityEventI _onDoneOne = new CallbackType.UnityEventI();
    public CallbackType.UnityEventI OnDoneOne {
        get { return _onDoneOne; }
    }

    [SerializeField]
    protected CallbackType.UnityEventV _onPlayHurtAnim = new CallbackType.UnityEventV();
    public CallbackType.UnityEventV OnPlayHurtAnim {
        get { return _onPlayHurtAnim; }
    }

    bool _hasPlayHurtAnimOnce = false;

    public AudioClip _hurtVO;

    /// <summary>
    /// With an empty array this is true from the start, so none of the area callbacks ever run.
    /// </summary>
    private bool IsDone()
    {
        if(_doneCount == _arrayTarget.Length)
        {
            return true;
        }

        return false;
    }

    #region Public Functions
    /// <summary>
    /// 顯示目標點
    /// </summary>
    public void UpdateTipPos()
    {
        // Scans from the last element down, so the hint sits one unit above the highest-index
        // target still active; if none is active, the tip is left where it was.
        for(int i = _arrayTarget.Length - 1; i >= 0; i--)
        {
            var target = _arrayTarget[i];
            if(target.activeSelf)
            {
                ShowTargetTip(_tip.GetComponent<SpriteRenderer>());

                _tip.transform.localPosition = target.transform.localPosition + new Vector3(0, 1, 0);
                break;
            }
        }
    }

    /// <summary>
    /// 停止顯示目標點
    /// </summary>
    public void StopTip()
    {
        HideTargetTip(_tip.GetComponent<SpriteRenderer>());
    }
    #endregion

    protected override void OnInAreaStart(CollisionTriggerTool tool)
    {
        if(IsDone())
        {
            return;
        }

        base.OnInAreaStart(tool);

        // Nothing here clears this flag, so the hurt animation and voice play only on the first
        // entry.
        if(!_hasPlayHurtAnimOnce)
        {
            _hasPlayHurtAnimOnce = true;
            OnPlayHurtAnim.Invoke();

            AudioManager.Instance.PlaySoundEffect(_hurtVO);
        }
    }

    protected override void OnInAreaWhile(CollisionTriggerTool tool)
    {
        if(IsDone())
        {
            return;
        }

        base.OnInAreaWhile(tool);
    }

    protected override void OnInAreaDone(CollisionTriggerTool tool)
    {
        if(IsDone())
        {
            return;
        }

        base.OnInAreaDone(tool);

        // Example: with three targets and a collider on element 1, index becomes 1 and OnDoneOne
        // receives 2.
        int index = -1;
        for(int i = 0; i < _arrayTarget.Length; i++)
        {
            if(tool.CurrentCollider.gameObject == _arrayTarget[i].gameObject)
            {
                index = i;
                break;
            }
        }

        // 目標物不合
        if(index == -1)
        {
            return;
        }

        _doneCount++;

        if(null != _targetDoneParticle)
        {
            _targetDoneParticle.transform.localPosition = tool.CurrentCollider.transform.localPosition;
        }

        PlayTriggerParticle(_targetDoneParticle);

        if(null != _targetDoneSound)
        {
            AudioManager.Instance.PlaySoundEffect(_targetDoneSound);
        }

        OnDoneOne.Invoke(index + 1);

        // Deactivating the target lets UpdateTipPos skip it when it picks the next marker
        // position.
        tool.CurrentCollider.gameObject.SetActive(false);

        UpdateTipPos();

        if(IsDone())
        {
            // Stops any tweens on the tip before hiding it.
            _tip.transform.DOKill();
            _tip.GetComponent<SpriteRenderer>().enabled = false;

            OnDone.Invoke();
        }
    }
}
