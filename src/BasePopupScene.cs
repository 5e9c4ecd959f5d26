using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of the popups: loads its own images, grows the frame in, and reports IsDone to
/// CloseCallback when closed.
/// </summary>
public class BasePopupScene : MonoBehaviour
{
	public GameObject _popup;

	public CallbackType.CallbackB CloseCallback;

	public bool IsDone = false;

	protected virtual void Awake()
	{
		ResPreloadKit[] arrayKit = GetComponentsInChildren<ResPreloadKit>(true);
		for (int i = 0; i < arrayKit.Length; i++)
		{
			arrayKit[i].Load(null);
		}
		Init();
	}

	protected virtual void Init()
	{
		AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_POPUP_OPEN);
		_popup.transform.DOScale(new Vector3(0.5f, 0.5f, 1f), 0.5f).From().SetEase(Ease.OutBack);
	}

	public void Close()
	{
		AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_POPUP_CLOSE);
		if (null != CloseCallback)
		{
			CloseCallback(IsDone);
		}
		Destroy(gameObject);
	}
}
