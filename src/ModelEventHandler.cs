/*
 * Forwards an animation event call to an inspector-assigned Unity event.
 */
using UnityEngine;

public class ModelEventHandler : MonoBehaviour
{
    public CallbackType.UnityEventV _animtionCompleteCallback;

    public void AnimationComplete()
    {
        _animtionCompleteCallback.Invoke();
    }
}
