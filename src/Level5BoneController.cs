/*
 * Runs a matching popup. On Init, each draggable item records its start position as its drop
 * target and then animates out to a fixed row, one after another. OnFillWhole, given a 1-based
 * index, locks the dropped item and tweens it back to its recorded target, then reveals the
 * matching whole sprite and advances _step. The progress fill follows _step, and once every item
 * is placed the popup sets IsDone and closes. A looping tip points from the first still-active
 * item to its target.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Level5BoneController : BasePopupScene
{
    public Image _progress;

    public SpriteRenderer[] _arrayWhole;
    public Image[] _arrayItem;

    public AudioClip _crackEffect;
    public AudioClip _putEffect;

    public ParticleSystem _putInParticle;
    public RectTransform _tip;

    /// <summary>
    /// Count of placed items; compared with _arrayItem.Length to decide when to stop showing tips
    /// and when to close.
    /// </summary>
    private int _step;
    /// <summary>
    /// Start positions of the items, index-aligned with _arrayItem, used as drop targets.
    /// </summary>
    private List<Vector2> _listTargetPos = new List<Vector2>();

    protected override void Init()
    {
        _listTargetPos.Clear();
        // The fixed row holds five entries, and item i reads entry i.
        var listToPos = new Vector2[] {new Vector2(-231, 0), new Vector2(-117, 0), new Vector2(0, 0),
                                        new Vector2(114, 0), new Vector2(244, 0) };
        var listToScale = new float[] { 0.8f, 0.8f, 0.8f, 1f, 1f };
        _tip.GetComponent<Image>().enabled = false;
        // Gaps grow by 0.1 per item and are appended in sequence, so items start at 0.1, 0.3, 0.6
        // s and so on.
        float time = 0.1f;
        var bonesSequence = DOTween.Sequence();
        for (int i = 0; i < _arrayItem.Length; i++)
        {
            // These locals are fresh on each iteration, so each callback moves its own item.
            var item = _arrayItem[i].GetComponent<RectTransform>();
            _listTargetPos.Add(item.anchoredPosition);
            var toPos = listToPos[i];
            var toScale = listToScale[i];

            bonesSequence.AppendInterval(time);
            bonesSequence.AppendCallback(() =>
            {
                var sequence = DOTween.Sequence();
                sequence.AppendCallback(() =>
                {
                    AudioManager.Instance.PlaySoundEffect(_crackEffect, 1f, 0f);
                });
                sequence.Append(item.DOAnchorPos(toPos, 1f));
                // Move and scale run one after the other, 1 s each.
                sequence.Append(item.DOScale(new Vector3(toScale, toScale, 1f), 1f));
            });
            time += 0.1f;
        }
        // The tip is checked once every item move has been launched, not when the moves finish.
        bonesSequence.AppendCallback(() =>
        {
            CheckShowTip();
        });
    }

    public void OnFillWhole(int index)
    {
        // Converts the 1-based index, so 1 selects _arrayItem[0] and later _arrayWhole[0].
        index--;
        var item = _arrayItem[index];

        if (null == item)
        {
            return;
        }

        CollisionTriggerTool collision = item.GetComponent<CollisionTriggerTool>();
        if (null == collision || null == collision.CurrentCollider)
        {
            return;
        }
        if (null == collision.CurrentCollider.gameObject.GetComponent<BoxCollider2D>())
        {
            return;
        }
        // Removing the target's BoxCollider2D makes a second drop on it return at the check above.
        DestroyImmediate(collision.CurrentCollider.gameObject.GetComponent<BoxCollider2D>(), true);
        collision.GetComponent<UGUIDrag>().canDrag = false;
        collision.GetComponent<UGUIDrag>().releaseAutoBack = false;
        RectTransform dragTarget = collision.GetComponent<UGUIDrag>().dragTarget;
        // Finds which item collided; falls back to 0 if none matches.
        int targetIndex = 0;
        for (int i = 0; i < _arrayItem.Length; i++)
        {
            var item2 = _arrayItem[i];

            if (null != item2 && collision.gameObject == item2.gameObject)
            {
                targetIndex = i;
                break;
            }
        }

        HideTip();
        var targetPos = _listTargetPos[targetIndex];
        var sequence = DOTween.Sequence();
        sequence.Append(dragTarget.DOAnchorPos(targetPos, 0.5f));
        // SetRelative adds 0.5 to the current x and y scale; the zero z term leaves z unchanged.
        sequence.Join(dragTarget.DOScale(new Vector3(0.5f,0.5f,0), 0.5f).SetRelative());
        sequence.Append(dragTarget.DOScale(Vector3.one, 1.5f));
        // Adds 720 degrees about z, two full turns, while scaling back to 1.
        sequence.Join(dragTarget.DORotate(new Vector3(0, 0, 720), 1.5f, RotateMode.LocalAxisAdd));
        sequence.AppendCallback(() =>
        {
            _putInParticle.GetComponent<RectTransform>().anchoredPosition = targetPos;
            _putInParticle.Play();
            AudioManager.Instance.PlaySoundEffect(_putEffect, 1f, 0f);
            var whole = _arrayWhole[index];
            var matchItem = _arrayItem[index];
            whole.enabled = true;
            collision.GetComponent<UGUIDrag>().dragTarget.gameObject.SetActive(false);
            matchItem.gameObject.SetActive(false);
            _step++;
            // The tip is re-checked only while items remain.
            if (_step < _arrayItem.Length)
            {
                CheckShowTip();
            }
            UpdateProgress(_step);
        });
    }

    private void UpdateProgress(int index)
    {
        // Fraction placed, e.g. 3 of 5 items gives 0.6.
        var toValue = 1f * index / (_arrayItem.Length);
        _progress.DOKill();
        _progress.DOFillAmount(toValue, 0.4f).OnComplete(() =>
        {
            // Only the fill that reaches the final step closes the popup; DOKill stops earlier
            // fill tweens before they complete.
            if (_step < _arrayItem.Length)
            {
                return;
            }
            HideTip();
            IsDone = true;
            Close();
        });
    }

    public void CheckShowTip()
    {
        // Does nothing while a tip is already showing.
        if (_tip.GetComponent<Image>().enabled)
        {
            return;
        }
        for (int i = 0; i < _arrayItem.Length; i++)
        {
            var item = _arrayItem[i].GetComponent<RectTransform>();

            if (item.gameObject.activeSelf)
            {
                var toPos = _listTargetPos[i];
                ShowTip(item, toPos);
                break;
            }
        }
    }

    private void ShowTip(RectTransform item, Vector2 toPos)
    {
        var tipStartPos = item.anchoredPosition;
        // The tip starts half the item's height above the item's anchored position.
        tipStartPos.y += item.sizeDelta.y / 2f;
        _tip.GetComponent<Image>().enabled = true;
        _tip.DOKill();
        _tip.anchoredPosition = tipStartPos;
        // Loops without end until HideTip kills it.
        _tip.DOAnchorPos(toPos, 1.5f).SetEase(Ease.InSine).SetLoops(-1);
    }

    public void HideTip()
    {
        _tip.GetComponent<Image>().enabled = false;
        _tip.DOKill();
    }
}
