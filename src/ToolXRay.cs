/*
 * Drives an X-ray scan. While the tool is held, a scan image follows the drag icon every frame.
 * When the tool's collider hits the trigger area, the scan slides into place, a voice line plays,
 * and a yes/no bone popup opens. The popup's answer raises OnDone or OnNotDone. _hasTrigger stays
 * true from the hit until shortly after that answer, and during that time OnRelaseTool does
 * nothing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToolXRay : CollisionTriggerHandler
{
    [Space]
    public Transform _tip;
    public RectTransform _dragTarget;
    public RectTransform _xray;

    bool _isPickupTool = false;
    bool _hasTrigger = false;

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

    public AudioClip _triggerVO;

    void Update()
    {
        if(!_isPickupTool)
        {
            return;
        }

        // Runs only while the tool is picked up, copying the drag icon's position so the scan
        // image tracks it.
        _xray.anchoredPosition = _dragTarget.anchoredPosition;
    }

    /// <summary>
    /// 設定工具拿起狀態(使用傷口掃描工具時，拿起狀況不會盜圖針)
    /// </summary>
    public void SetToolPickup(bool isPickup)
    {
        _isPickupTool = isPickup;

        // Hides the drag icon while the tool is held so only the scan image shows. The scan is
        // parked at (2000,2000) in both states, and Update moves it back while the tool is held.
        _dragTarget.GetComponent<Image>().enabled = !isPickup;
        _xray.anchoredPosition = new Vector2(2000, 2000);
    }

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
        if(!col.enabled)
        {
            return;
        }
        col.enabled = false;

        _hasTrigger = true;
        // Clearing the pickup flag stops Update from overriding the slide-in tween below.
        _isPickupTool = false;

        OnAreaTriggerCallback.Invoke();

        var dragTool = tool.GetComponent<UGUIDrag>();
        var dragTarget = dragTool.dragTarget;

        dragTarget.GetComponent<Image>().enabled = false;
        dragTool.OnEndDrag(null);

        PlayTriggerParticle(_particleAreaTrigger);
        PlayTriggerSound();

        Sequence seq = DOTween.Sequence();
        seq.Append(_xray.DOAnchorPos(new Vector2(184, 3), 0.5f));
        seq.AppendCallback(() => 
        {
            AudioManager.Instance.PlaySoundEffect(_triggerVO);
        });
        seq.AppendInterval(0.5f);
        // After the 0.5 s slide and a 0.5 s pause, the scan is parked and the icon restored before
        // the popup appears.
        seq.AppendCallback(() => 
        {
            SetToolPickup(false);
            ShowPopup();
            dragTarget.GetComponent<Image>().enabled = true;
        });
    }

    void ShowPopup()
    {
        // Each trigger creates a new popup from the Resources prefab, and its close callback
        // carries the player's yes or no.
        var bonePopup = Instantiate(Resources.Load<Level5BoneController>("Level5/Level5BoneCanvas"));
        bonePopup.CloseCallback += (bool isYes) => 
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() => 
            {
                OnChangeAction();

                if(isYes)
                {
                    OnDone.Invoke();
                }
                else
                {
                    OnNotDone.Invoke();
                }
            });
            // _hasTrigger is cleared 0.15 s after the answer, so a release in that window still
            // doesn't raise OnNotDone.
            seq.AppendInterval(0.15f);
            seq.AppendCallback(() => 
            {
                SetToolPickup(false);
                _hasTrigger = false;
            });
        };
    }

    /// <summary>
    /// 顯示目標點
    /// </summary>
    public void UpdateTipPos()
    {
        ShowTargetTip(_tip.GetComponent<SpriteRenderer>());

        _tip.transform.localPosition = new Vector3(6.33f, 4.61f, 0);
    }

    /// <summary>
    /// 停止顯示目標點
    /// </summary>
    public void StopTip()
    {
        HideTargetTip(_tip.GetComponent<SpriteRenderer>());
    }
}
