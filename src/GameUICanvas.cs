using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of each scene's canvas: the UI buttons, the Next button and a full-screen blocker that
/// stops taps.
/// </summary>
public class GameUICanvas : MonoBehaviour
{
	public GameObject _blockView;
	public RectTransform _btnNext;
	public RectTransform[] _arrayUIBtn;

	public virtual void Init()
	{
		if (null != _btnNext)
		{
			_btnNext.gameObject.SetActive(false);
		}
	}

	public void SetUIBtnShow(bool isShow)
	{
		for (int i = 0; i < _arrayUIBtn.Length; i++)
		{
			_arrayUIBtn[i].gameObject.SetActive(isShow);
		}
	}

	public void ShowBtnNext()
	{
		_btnNext.gameObject.SetActive(true);
		_btnNext.DOKill();
		_btnNext.localScale = Vector3.zero;
		_btnNext.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
	}

	public void ShowBlockView()
	{
		_blockView.SetActive(true);
	}

	public void HideBlockView()
	{
		_blockView.SetActive(false);
	}
}
