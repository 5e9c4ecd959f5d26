/*
 * Rate-us popup: Why swaps in the second frame and the not-now button, and the rate button calls
 * the plugin manager.
 */
using UnityEngine;

using DG.Tweening;

public class RateUsController : BasePopupScene {
	public GameObject _frame1;
	public GameObject _frame2;
	public GameObject _btnWhy;
	public GameObject _btnNotNow;

	protected override void Init() {
		base.Init ();
	}

	public void OnClickWhy() {
		_frame1.SetActive (false);
		_frame2.SetActive (true);
		_btnWhy.SetActive (false);
		_btnNotNow.SetActive (true);
		AudioManager.Instance.PlaySoundEffect (GameResPath.SFX_POPUP_OPEN, 1F);
		// From() makes the popup grow from half scale back to its current size.
		_popup.transform.DOScale (new Vector3 (0.5F, 0.5F, 1F), 0.5F).From().SetEase(Ease.OutBack).OnComplete(() => {});
	}

	public void OnClickRateUs() {
		PluginManager.Instance.RateUs ();
	}
}
