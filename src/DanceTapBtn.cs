/*
 * A single on-screen tap target that settles into one result, success or miss. Update polls its
 * flags each frame. If SetTap is not called within 2.2 seconds of summed frame time, it shows
 * "Miss". Once both SetTap and OnTap have been called, it shows a random success tip. ShowTip lets
 * only the first result through: it loads and animates the tip, then reports through
 * IsDoneCallback and destroys the tip, the particle and the button itself.
 */
using Utils;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DanceTapBtn : MonoBehaviour
{
	private CallbackType.CallbackB _isDoneCallback;
	/// <summary>
	/// Gets true on success and false on a miss. It is called without a null check from the tip
	/// tween's completion, so it must be assigned before a result can arrive.
	/// </summary>
	public CallbackType.CallbackB IsDoneCallback
	{
		set
		{
			_isDoneCallback = value;
		}

		get
		{
			return _isDoneCallback;
		}
	}

	public GameObject _tapParticlePrefab;
	private Particle2DUGUI _tapParticle;
	public GameObject _tipPrefab;

	private bool _hasTap = false;
	/// <summary>
	/// Set only by OnTap. Success needs both this flag and _hasTap, so an OnTap without a SetTap
	/// still ends in a miss once the timer runs out.
	/// </summary>
	private bool _hasTapAnimDone = false;
	/// <summary>
	/// Once true, Update does nothing and ShowTip returns at once, so each button reports exactly
	/// one result.
	/// </summary>
	private bool _hasShowTip = false;

	private float _timeCount = 0f;
	/// <summary>
	/// Seconds to wait for SetTap. The count is never reset; it just stops growing after the tap.
	/// </summary>
	private float _timeMax = 2.2f;

	// success audio logic
	// 成功时候的音效，每按5个播放一次
	private static int _successSoundCount = 0;

	void Start()
	{
		InitTapParticle();
	}

	void Update()
	{
		if (_hasShowTip)
		{
			// tip play, do nothing
		}
		else
		{
			if (_hasTap)
			{
				if (_hasTapAnimDone)
				{
					ShowSuccess();
				}
			}
			else
			{
				// Time only accumulates while the button is untapped.
				_timeCount += Time.deltaTime;
				if (_timeCount > _timeMax)
				{
					ShowMiss();
				}
			}
		}
	}

	public void SetTap()
	{
		_hasTap = true;

		_tapParticle.gameObject.SetActive(true);
		_tapParticle.Play();
	}

	public void OnTap()
	{
		_hasTapAnimDone = true;
	}

	private void ShowSuccess()
	{
		bool mute = true;
		// The count runs 1 to 5, and the voice plays when it reaches 5, then starts again. So the
		// 5th, 10th and later multiples of five are heard.
		_successSoundCount++;
		if (_successSoundCount == 5)
		{
			mute = false;
			_successSoundCount = 0;
		}

		string[] successTipNames = { "Good", "Cool", "Perfect" };
		// The integer overload of Random.Range excludes its upper bound, so the index is 0, 1 or
		// 2.
		int index = Random.Range(0, successTipNames.Length);
		ShowTip(successTipNames[index], () =>
		{
			IsDoneCallback(true);
		}, mute);
	}

	private void ShowMiss()
	{
		ShowTip("Miss", () =>
		{
			IsDoneCallback(false);
		});
	}

	private void InitTapParticle()
	{
		Particle2DUGUI tapParticle = Instantiate(_tapParticlePrefab).GetComponent<Particle2DUGUI>();
		// The particle goes under the "Tip" child of the button's grandparent and takes the
		// button's anchoredPosition, so it is not a child of the button.
		tapParticle.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>().parent.parent.Find("Tip"));
		tapParticle.transform.localPosition = Vector3.zero;
		tapParticle.GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
		tapParticle.GetComponent<RectTransform>().localScale = Vector3.one;

		// Kept so the tip's completion handler can destroy the particle together with the button.
		_tapParticle = tapParticle;
	}

	private void ShowTip(string tipName, CallbackType.CallbackV callback, bool isMute = false)
	{
		if (_hasShowTip)
		{
			return;
		}
		else
		{
			_hasShowTip = true;
		}

		// The button graphic disappears as soon as a result is decided, while the tip animates in
		// its place.
		GetComponent<Image>().enabled = false;

		RectTransform tempTip = Instantiate(_tipPrefab).GetComponent<RectTransform>();
		Image tipImage = tempTip.GetComponent<Image>();
		// Stays hidden until the sprite loads. If the load fails, the tween and the callback still
		// run with no image shown.
		tipImage.enabled = false;

		ResManager.Instance.LoadAsset(
			new ResManager.Asset(string.Format("Level6/Tip/{0}.png", tipName),
			ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), obj =>
			{
				if (null != obj.sprite)
				{
					obj.cached = true;

					tipImage.sprite = obj.sprite;
					tipImage.SetNativeSize();
					tipImage.enabled = true;
				}
			}, obj =>
			{
			});

		Vector3 oldScale = tempTip.localScale;
		RectTransform selfRect = GetComponent<RectTransform>();
		tempTip.SetParent(selfRect.parent.parent.Find("Tip"));
		tempTip.transform.localPosition = Vector3.zero;
		tempTip.anchoredPosition = selfRect.anchoredPosition;
		// Starts at zero so DOScale can grow it back to the prefab's own scale.
		tempTip.localScale = Vector3.zero;

		if (!isMute)
		{
			AudioManager.Instance.PlaySoundEffect(string.Format("Level6/TapVO/{0}", tipName), 1.0f, 0.0f, true);
		}

		tempTip.DOScale(oldScale, 0.5f).SetEase(Ease.OutBack);
		// SetRelative makes this a 140-unit rise from the current position. Its 1 s length
		// outlasts the 0.5 s scale tween, so the teardown waits for both.
		tempTip.DOAnchorPosY(140, 1.0f).SetRelative(true).OnComplete(() =>
		{
			// The tip is destroyed first, then the result callback runs, then the button and its
			// particle are destroyed. The callback still sees the button alive.
			DestroyImmediate(tempTip.gameObject, true);

			callback();

			DestroyImmediate(_tapParticle.gameObject, true);
			DestroyImmediate(gameObject, true);
		});
	}
}
