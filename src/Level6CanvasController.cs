/*
 * Runs the tap minigame. StartGame preloads every button and tip sprite one after another, slides
 * the progress bar in and sets _startShowTapBtn. From then on Update spawns a button every 1 to 2
 * seconds at a target position. Each button's result either plays a failure animation and restarts
 * the dance loop, or counts a success and tweens the progress bar. At 30 successes _isDone stops
 * spawning, hides the remaining buttons, sends the bar away and opens the game-over canvas. Button
 * images, target positions and poses come from bag-style pickers that hand out each item once per
 * cycle.
 */
using Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Level6CanvasController : GameUICanvas
{
	[Space]
	public Level6ViewController _viewController;

	[Space]
	public RectTransform _tapBtnParent;
	public GameObject _tapBtnPrefab;

	public RectTransform _targetPosParent;

	private List<int> _listTapBtnIndex = new List<int>();
	private List<RectTransform> _listTargetPos = new List<RectTransform>();

	private int _currentTapTimes = 0;
	/// <summary>
	/// The counter is compared with ==, so the finishing branch runs only on the exact 30th
	/// success.
	/// </summary>
	private int _REQUIRE_TAP_TIMES = 30;
	private bool _startShowTapBtn = false;
	private float _waitTimeMax = 0;
	private float _waitTimeCount = 0;
	private float _waitTimeRangeMin = 1;
	private float _waitTimeRangeMax = 2;

	private bool _isDone = false;

	public RectTransform _pBar;
	private Vector2 _pBarPos;

	public Image _progressBar;

	public ParticleSystem _doneParticle;

	public AudioClip _doneSound;

	private void Update()
	{
		if (_isDone)
		{
			return;
		}

		if (_startShowTapBtn)
		{
			// _waitTimeMax starts at 0, so the first button appears on the first frame after
			// _startShowTapBtn becomes true.
			if (_waitTimeMax <= 0f || _waitTimeCount >= _waitTimeMax)
			{
				NextTapBtn();
				// The float overload of Random.Range is inclusive, so the next gap is anywhere
				// from 1 to 2 seconds.
				_waitTimeMax = Random.Range(_waitTimeRangeMin, _waitTimeRangeMax);
				_waitTimeCount = 0f;
			}
			else
			{
				_waitTimeCount += Time.deltaTime;
			}
		}
	}

	public override void Init()
	{
		base.Init();

		// Saves the resting position, then parks the bar 200 units higher. StartGame tweens it
		// back down, and the finish tweens it up again. Init must therefore run before StartGame.
		_pBarPos = _pBar.anchoredPosition;
		_pBar.anchoredPosition += new Vector2(0f, 200f);

		_startShowTapBtn = false;
	}

	public void InitModel(CallbackType.CallbackV callback)
	{
		_viewController.Init(callback);
	}

	public void StartGame()
	{
		ShowBlockView();

		// Buttons only start spawning after every sprite in the preload list has been handled.
		PreloadTapBtnImage(() =>
		{
			Sequence mainSequence = DOTween.Sequence();
			// Tween 默认的角色动作
			mainSequence.AppendCallback(() =>
			{
				PlayLoopPose();
			});
			mainSequence.AppendInterval(0.5f);
			mainSequence.Append(_pBar.DOAnchorPos(_pBarPos, 0.3f).SetEase(Ease.OutBack));
			mainSequence.AppendCallback(() =>
			{
				_startShowTapBtn = true;
			});
		});
	}

	#region 角色的动作
	private List<int> _listPoseIndex = new List<int>();
	private int _lastPoseIndex = -1;

	private int _poseNumMax = 8;
	private int _poseNumMin = 1;

	/// <summary>
	/// A shuffle bag of poses 1 to 8. It refills when empty and removes each pick, so every pose
	/// plays once per cycle. The last pose of a cycle is remembered, and the first pick of the next
	/// cycle is rerolled until it differs. Example: a cycle ending on 5 cannot start the next cycle
	/// with 5.
	/// </summary>
	private int GetPoseIndex()
	{
		if (_listPoseIndex.Count == 0)
		{
			for (int i = _poseNumMin; i <= _poseNumMax; i++)
			{
				_listPoseIndex.Add(i);
			}
		}

		int index = Random.Range(0, _listPoseIndex.Count);
		// The bag counts as full when its size equals _poseNumMax, which matches the bag size only
		// while _poseNumMin is 1.
		if (_listPoseIndex.Count == _poseNumMax)
		{
			while (_listPoseIndex[index] == _lastPoseIndex)
			{
				index = Random.Range(0, _listPoseIndex.Count);
			}
		}

		int poseIndex = _listPoseIndex[index];
		_listPoseIndex.Remove(poseIndex);

		if (_listPoseIndex.Count == 0)
		{
			_lastPoseIndex = poseIndex;
		}

		return poseIndex;
	}

	private void PlayLoopPose()
	{
		LoopPlayAnimation(GameManager.Instance.Role, GetPoseIndex(), () =>
		{
		});
	}

	/// <summary>
	/// Chains endlessly: each finished animation starts the next pose from GetPoseIndex. The passed
	/// callback is forwarded but never invoked.
	/// </summary>
	private void LoopPlayAnimation(GameManager.RoleType roleType, int poseIndex, CallbackType.CallbackV callback)
	{
		_viewController.PlayRoleAnimation(roleType, poseIndex, () =>
		{
			LoopPlayAnimation(roleType, GetPoseIndex(), callback);
		});
	}
	#endregion


	private int _lastTapBtnIndex = -1;

	private int _tapBtnNumMax = 11;
	private int _tapBtnNumMin = 1;

	private List<string> _preloadImgList = new List<string>();

	private void PreloadTapBtnImage(CallbackType.CallbackV callback)
	{
		_listTapBtnIndex.Clear();
		_preloadImgList.Clear();

		// Draws from a fresh bag until it is empty, so the list gets all 11 button paths. This
		// also leaves _lastTapBtnIndex set for the first real spawn.
		do
		{
			_preloadImgList.Add(GetTapBtnName());
		}
		while (_listTapBtnIndex.Count > 0);

		_preloadImgList.Add("Level6/Tip/Cool.png");
		_preloadImgList.Add("Level6/Tip/Good.png");
		_preloadImgList.Add("Level6/Tip/Miss.png");
		_preloadImgList.Add("Level6/Tip/Perfect.png");

		StartCoroutine(DoPreloadTapBtnImage(callback));
	}

	private IEnumerator DoPreloadTapBtnImage(CallbackType.CallbackV callback)
	{
		// Each load starts at the end of a frame, and the next load is only queued from this
		// load's callbacks, so loads run one at a time.
		yield return new WaitForEndOfFrame();

		string tapBtnName = _preloadImgList[0];
		_preloadImgList.RemoveAt(0);

		ResManager.Instance.LoadAsset(new ResManager.Asset(tapBtnName, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), obj =>
		{
			if (null != obj.sprite)
			{
				obj.cached = true;

				if (_preloadImgList.Count > 0)
				{
					// call next
					StartCoroutine(DoPreloadTapBtnImage(callback));
				}
				else
				{
					callback();
				}
			}
		}, obj =>
		{
			// The failure handler also advances, so one missing file does not stop the preload
			// chain.
			if (_preloadImgList.Count > 0)
			{
				// call next
				StartCoroutine(DoPreloadTapBtnImage(callback));
			}
			else
			{
				callback();
			}
		});
	}

	private string GetTapBtnName()
	{
		if (_listTapBtnIndex.Count == 0)
		{
			for (int i = _tapBtnNumMin; i <= _tapBtnNumMax; i++)
			{
				_listTapBtnIndex.Add(i);
			}
		}

		int index = Random.Range(0, _listTapBtnIndex.Count);
		if (_listTapBtnIndex.Count == _tapBtnNumMax)
		{
			while (_listTapBtnIndex[index] == _lastTapBtnIndex)
			{
				index = Random.Range(0, _listTapBtnIndex.Count);
			}
		}

		int btnIndex = _listTapBtnIndex[index];
		_listTapBtnIndex.Remove(btnIndex);

		if (_listTapBtnIndex.Count == 0)
		{
			_lastTapBtnIndex = btnIndex;
		}

		// 1,2,3是others，需特殊处理，
		string result = string.Empty;
		// Indices 1–3 map to the shared Other folder. Indices 4–11 map to the role folder as 1–8;
		// for example, 7 with the Ballet role gives "Level6/TapBtn/Ballet/4.png".
		if (btnIndex < 4)
		{
			result = string.Format("Level6/TapBtn/Other/{0}.png", btnIndex);
		}
		else
		{
			result = string.Format("Level6/TapBtn/{0}/{1}.png", GameManager.Instance.Role.ToString(), btnIndex - 3);
		}

		return result;
	}

	private RectTransform _lastTargetPos;
	/// <summary>
	/// Same bag scheme as GetPoseIndex, over the children of _targetPosParent. Here the full bag is
	/// detected against childCount.
	/// </summary>
	private RectTransform GetTargetPos()
	{
		if (_listTargetPos.Count == 0)
		{
			for (int i = 0; i < _targetPosParent.childCount; i++)
			{
				_listTargetPos.Add(_targetPosParent.GetChild(i).GetComponent<RectTransform>());
			}
		}

		int index = Random.Range(0, _listTargetPos.Count);
		if (_targetPosParent.childCount == _listTargetPos.Count)
		{
			// first
			while (_listTargetPos[index] == _lastTargetPos)
			{
				index = Random.Range(0, _listTargetPos.Count);
			}
		}

		RectTransform targetPos = _listTargetPos[index];
		_listTargetPos.Remove(targetPos);

		if (_listTargetPos.Count == 0)
		{
			_lastTargetPos = targetPos;
		}

		return targetPos;
	}

	private void NextTapBtn()
	{
		if (_isDone)
		{
			return;
		}

		// set tap btn
		DanceTapBtn tempTap = Instantiate(_tapBtnPrefab).GetComponent<DanceTapBtn>();
		string btnName = GetTapBtnName();

		RectTransform tempRect = tempTap.GetComponent<RectTransform>();
		Image btnImage = tempTap.GetComponent<Image>();
		// Hidden until its sprite arrives, so no blank or stale image is shown.
		btnImage.enabled = false;
		ResManager.Instance.LoadAsset(new ResManager.Asset(btnName, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), obj =>
		{
			if (null != obj.sprite)
			{
				obj.cached = true;

				btnImage.sprite = obj.sprite;
				btnImage.SetNativeSize();
				btnImage.enabled = true;
			}
		}, obj =>
		{
		});

		Vector3 tempScale = tempRect.localScale;
		tempRect.SetParent(_tapBtnParent);
		tempRect.localPosition = Vector3.zero;

		tempRect.localScale = tempScale;

		RectTransform tempTargetPos = GetTargetPos();
		tempRect.anchoredPosition = tempTargetPos.anchoredPosition;

		tempTap.IsDoneCallback = (isDone) =>
		{
			if (!isDone)
			{
				// A miss plays a role-specific failure clip and, once it ends, starts a new pose
				// loop.
				_viewController.PlayRoleAnimationByName(GameManager.Instance.Role, GameManager.Instance.Role == GameManager.RoleType.Ballet ? "fall" : "hiphop_lv4_shibai", () =>
				{
					PlayLoopPose();
				});

				return;
			}

			// Results that arrive after the finish, from buttons still animating, are ignored.
			if (_isDone)
			{
				return;
			}

			_currentTapTimes++;

			if (_currentTapTimes == _REQUIRE_TAP_TIMES)
			{
				_isDone = true;

				ShowBlockView();
			}

			UpdateProgress(() =>
			{
				if (_isDone)
				{
					// Hides every button still under the parent, including ones whose tips are
					// still running.
					for (int i = 0; i < _tapBtnParent.childCount; i++)
					{
						Transform child = _tapBtnParent.GetChild(i);
						if (null != child)
						{
							child.gameObject.SetActive(false);
						}
					}

					_pBar.DOAnchorPos(_pBarPos + new Vector2(0, 200f), 0.3f).SetEase(Ease.InBack);

					_viewController.GetSelectRole().DoDefaultAnim();

					_doneParticle.Play();

					AudioManager.Instance.PlaySoundEffect(_doneSound);

					ShowGameOver();
				}
			});

		};

		// Called after every spawn, so the block view shown by StartGame is cleared when the first
		// button appears.
		HideBlockView();
	}

	private void InitTapBtn()
	{
		// Same setup and result handling as NextTapBtn, except that the Image stays enabled while
		// loading and the block view is not touched.
		DanceTapBtn tempTap = Instantiate(_tapBtnPrefab).GetComponent<DanceTapBtn>();
		string btnName = GetTapBtnName();

		ResManager.Instance.LoadAsset(new ResManager.Asset(btnName, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), obj =>
		{
			if (null != obj.sprite)
			{
				obj.cached = true;

				tempTap.GetComponent<Image>().sprite = obj.sprite;
				tempTap.GetComponent<Image>().SetNativeSize();
			}
		}, obj =>
		{
		});

		Vector3 tempScale = tempTap.GetComponent<RectTransform>().localScale;
		tempTap.GetComponent<RectTransform>().SetParent(_tapBtnParent);

		RectTransform tempTargetPos = GetTargetPos();

		tempTap.transform.localPosition = Vector3.zero;
		tempTap.GetComponent<RectTransform>().anchoredPosition = tempTargetPos.anchoredPosition;

		tempTap.GetComponent<RectTransform>().localScale = tempScale;

		tempTap.IsDoneCallback = (isDone) =>
		{
			if (!isDone)
			{
				_viewController.PlayRoleAnimationByName(GameManager.Instance.Role, GameManager.Instance.Role == GameManager.RoleType.Ballet ? "fall" : "hiphop_lv4_shibai", () =>
				{
					PlayLoopPose();
				});

				return;
			}

			if (_isDone)
			{
				return;
			}

			_currentTapTimes++;

			if (_currentTapTimes == _REQUIRE_TAP_TIMES)
			{
				_isDone = true;

				ShowBlockView();
			}

			UpdateProgress(() =>
			{
				if (_isDone)
				{
					for (int i = 0; i < _tapBtnParent.childCount; i++)
					{
						Transform child = _tapBtnParent.GetChild(i);
						if (null != child)
						{
							child.gameObject.SetActive(false);
						}
					}

					_pBar.DOAnchorPos(_pBarPos + new Vector2(0, 200f), 0.3f).SetEase(Ease.InBack);
					_viewController.GetSelectRole().DoDefaultAnim();

					_doneParticle.Play();

					AudioManager.Instance.PlaySoundEffect(_doneSound);

					ShowGameOver();
				}
			});

		};
	}

	private void ShowGameOver()
	{
		Instantiate(Resources.Load<GameOverController>("GameOverCanvas"));
	}

	private void UpdateProgress(CallbackType.CallbackV callback)
	{
		// Example: 15 of 30 gives 0.5. The clamp caps the value at 1.
		float targetFill = _currentTapTimes * 1.0f / _REQUIRE_TAP_TIMES;
		if (targetFill > 1)
		{
			targetFill = 1;
		}

		// Killing a running fill tween drops its OnComplete, so only the latest tap's callback
		// runs. That is the one that sees _isDone after the 30th success.
		_progressBar.DOKill();
		_progressBar.DOFillAmount(targetFill, 1f).OnComplete(() =>
		{
			callback();
		});
	}
}
