/*
 * Wraps a Bones2D armature's Animator: it plays a state by name and returns the matching clip's
 * length, and it sets the armature's sorting order. It stores one completion callback, which runs
 * when something else calls AnimationCompleteCallback.
 */
using DG.Tweening;
using UnityEngine;

public class BaseModelHandler : MonoBehaviour
{
    public Bones2D.Armature _model;
    CallbackType.CallbackV _animationCompleteCallback;

    /// <summary>
    /// With no callback nothing runs; with one, a DOTween sequence waits 0.1 s and then invokes it.
    /// </summary>
    public virtual void Init(CallbackType.CallbackV callback = null)
    {
        if(null != callback)
        {
            var sequence = DOTween.Sequence();
            sequence.AppendInterval(0.1f);
            sequence.AppendCallback(()=> 
            {
                callback();
            });
        }
    }

    /// <summary>
    /// Restarts animName on layer 0 at normalized time 0 even when no clip of that name is found,
    /// in which case the returned length is 0.
    /// </summary>
    public float PlayAnimation(string animName, CallbackType.CallbackV callback = null)
    {
        var clips = _model.animator.runtimeAnimatorController.animationClips;
        AnimationClip clip = null;
        for (int index = 0; index < clips.Length; index++)
        {
            var item = clips[index];
            if (animName == item.name)
            {
                clip = item;
                break;
            }
        }

        // Replaces any earlier callback; it is not cleared after firing, so each later
        // AnimationCompleteCallback call invokes it again.
        _animationCompleteCallback = callback;
        _model.animator.Play(animName, 0, 0f);

        if (null != clip)
        {
            return clip.length;
        }

        return 0f;
    }

    public void AnimationCompleteCallback()
    {
        if (null == _animationCompleteCallback)
        {
            return;
        }
        _animationCompleteCallback();
    }

    public Animator GetAnimator()
    {
        return _model.animator;
    }

    public void SetOrderInLayer(int order)
    {
        _model.sortingOrder = order;
    }
}
