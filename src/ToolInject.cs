/*
 * Runs a three-press injection sequence once a dragged tool's collider reaches the trigger area.
 * ActionImmediately hands the drag over to the on-screen injector and slides it into place. After
 * that, each OnClickInject call lowers the plunger handle and drains the liquid by one step.
 * ActionImmediately sets _currentStep and _dragTarget and OnClickInject reads them, so the clicks
 * rely on a trigger having run first; _hasTrigger stays true from the trigger until the last drain
 * ends, which keeps OnRelaseTool from raising OnNotDone in that time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToolInject : CollisionTriggerHandler
{
    [Space]
    public Transform _tip;
    public RectTransform _injecter;
    public Image _liquid;
    public RectTransform _injectHandle;
    public RectTransform _tipFinger;

    bool _hasTrigger = false;
    int _currentStep = 0;
    RectTransform _dragTarget = null;

    [SerializeField]
    protected UnityEvent _onDone = new UnityEvent();
    public UnityEvent OnDone {
        get { return _onDone; }
    }

    [SerializeField]
    protected UnityEvent _onNotDone = new UnityEvent();
    public UnityEvent OnNotDone {
        get { return _onNotDone; }
    }

    [SerializeField]
    protected UnityEvent _onInjectOne = new UnityEvent();
    public UnityEvent OnInjectOne {
        get { return _onInjectOne; }
    }

    public AudioClip _triggerVO;

    #region Public Functions
    /// <summary>
    /// 放開工具
    /// </summary>
    public void OnRelaseTool()
    {
        if(_hasTrigger)
        {
            return;
        }

        OnNotDone.Invoke();
    }
    #endregion

    protected override void ActionImmediately(CollisionTriggerTool tool)
    {
        var col = tool.CurrentCollider.GetComponent<BoxCollider2D>();
        // Turning the collider off makes any later hit on the same collider return here, so the
        // setup runs only once while it stays disabled.
        if(!col.enabled)
        {
            return;
        }
        col.enabled = false;

        _hasTrigger = true;

        OnAreaTriggerCallback.Invoke();

        var dragTool = tool.GetComponent<UGUIDrag>();
        var dragTarget = dragTool.dragTarget;

        // Refills the injector, puts the handle back at its top, and places the injector where the
        // dragged icon was so it seems to replace it. Its raycast stays off until the slide-in
        // ends, so it can't be pressed while moving.
        _liquid.fillAmount = 1;
        _injecter.GetComponent<Image>().raycastTarget = false;
        _injectHandle.anchoredPosition = new Vector2(0, 86);
        _injecter.anchoredPosition = dragTarget.anchoredPosition;
        dragTarget.GetComponent<Image>().enabled = false;
        // Ends the drag directly, passing no pointer event data.
        dragTool.OnEndDrag(null);

        PlayTriggerParticle(_particleAreaTrigger);
        PlayTriggerSound();

        Sequence seq = DOTween.Sequence();
        seq.Append(_injecter.DOAnchorPos(new Vector2(95, 207), 0.5f));
        seq.AppendCallback(() => 
        {
            // The step starts at 0 and the drag icon is kept so the first press can show it again.
            _currentStep = 0;
            _dragTarget = dragTarget;
            _injecter.GetComponent<Image>().raycastTarget = true;

            ShowFingerTip();
        });
    }

    /// <summary>
    /// 點OK按鈕
    /// </summary>
    public void OnClickInject()
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => 
        {
            HideFingerTip();
        });

        // Each press is one step: 0 moves the handle to y 60 and the fill to 0.6, 1 to y 40 and
        // 0.3, 2 to y 30 and 0, each over 1.2 s. The step index changes as soon as the sequence is
        // built, not when its animation ends.
        if(_currentStep == 0)
        {
            seq.AppendCallback(() => 
            {
                AudioManager.Instance.PlaySoundEffect(_triggerVO);
                OnChangeAction();
                _dragTarget.GetComponent<Image>().enabled = true;
                OnInjectOne.Invoke();
            });
            seq.Append(_injectHandle.DOAnchorPos(new Vector2(0, 60), 1.2f));
            seq.Join(_liquid.DOFillAmount(0.6f, 1.2f));
            seq.AppendCallback(() => 
            {
                ShowFingerTip();
            });

            _currentStep = 1;
        }
        else if(_currentStep == 1)
        {
            seq.Append(_injectHandle.DOAnchorPos(new Vector2(0, 40), 1.2f));
            seq.Join(_liquid.DOFillAmount(0.3f, 1.2f));
            seq.AppendCallback(() => 
            {
                ShowFingerTip();
            });

            _currentStep = 2;
        }
        else if(_currentStep == 2)
        {
            seq.Append(_injectHandle.DOAnchorPos(new Vector2(0, 30), 1.2f));
            seq.Join(_liquid.DOFillAmount(0, 1.2f));
            seq.AppendCallback(() => 
            {
                // Once empty, the injector is parked at (2000,2000) and _hasTrigger is cleared, so
                // a later release raises OnNotDone again.
                _injecter.anchoredPosition = new Vector2(2000, 2000);
                _hasTrigger = false;
                OnDone.Invoke();
            });
            
            // The raycast goes off at once so the injector ignores presses while the last drain
            // plays, and the step goes back to 0 for the next trigger.
            _injecter.GetComponent<Image>().raycastTarget = false;

            _currentStep = 0;
        }
    }

    /// <summary>
    /// 顯示目標點
    /// </summary>
    public void UpdateTipPos()
    {
        ShowTargetTip(_tip.GetComponent<SpriteRenderer>());

        _tip.transform.localPosition = new Vector3(5.22f, 6.68f, 0);
    }

    /// <summary>
    /// 停止顯示目標點
    /// </summary>
    public void StopTip()
    {
        HideTargetTip(_tip.GetComponent<SpriteRenderer>());
    }

    void ShowFingerTip()
    {
        _tipFinger.gameObject.SetActive(true);

        // Killing first keeps earlier loops from stacking. The finger then moves from (46,99) to
        // (39,-22) over 1.5 s, and Restart loops with -1 repeat it forever.
        _tipFinger.DOKill();
        _tipFinger.anchoredPosition = new Vector2(46, 99);
        _tipFinger.DOAnchorPos(new Vector2(39, -22), 1.5f).SetEase(Ease.InSine).SetLoops(-1);
    }

    void HideFingerTip()
    {
        _tipFinger.DOKill();
        _tipFinger.gameObject.SetActive(false);
    }
}
