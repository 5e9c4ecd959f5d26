using System.Collections;
using UnityEngine;

/// <summary>
/// One per scene. Start runs the scene flow: ActionBeforePreload, the scene's images load, Init,
/// the shop items are checked, the loading screen is removed, then OnLoadingRemoved.
/// </summary>
public class GameSceneManager : MonoBehaviour
{
	public LockManager.SCENE_TYPE _sceneType;
	public AudioClip _onEnterEffect;
	public ButtonManager _buttonManager;
	public GameObject[] _arrayLockItem;

	void Start()
	{
		ActionBeforePreload();

		ResPreloadKit[] arrayKit = FindObjectsOfType<ResPreloadKit>();
		int waitCount = arrayKit.Length;
		if (waitCount == 0)
		{
			OnPreloadDone();
			return;
		}
		for (int i = 0; i < arrayKit.Length; i++)
		{
			arrayKit[i].Load(() =>
			{
				waitCount--;
				if (waitCount == 0)
				{
					OnPreloadDone();
				}
			});
		}
	}

	void OnPreloadDone()
	{
		Init();
		CheckHideShop(_arrayLockItem);
		GameManager.Instance.LastSceneType = _sceneType;

		Loading loading = FindObjectOfType<Loading>();
		if (null != loading)
		{
			Destroy(loading.gameObject);
		}
		OnLoadingRemoved();
	}

	public virtual void ActionBeforePreload()
	{
	}

	protected virtual void Init()
	{
	}

	protected virtual void OnLoadingRemoved()
	{
	}

	protected void ShowIntroStory()
	{
		StartCoroutine(DoShowIntroStory());
	}

	IEnumerator DoShowIntroStory()
	{
		yield return null;
		StartIntroStory();
	}

	protected virtual void StartIntroStory()
	{
	}

	protected virtual void StartGame()
	{
	}

	protected virtual void ToNextScene()
	{
	}

	/// <summary>
	/// The Next button.
	/// </summary>
	public void OnClickNext()
	{
		ToNextScene();
	}

	/// <summary>
	/// A locked scene shows the popup that leads back to the map instead of starting the game.
	/// </summary>
	protected void CheckSceneLock(RectTransform lockParent)
	{
		if (LockManager.Instance.IsSceneLocked(_sceneType))
		{
			TipToMapController tip = Instantiate(Resources.Load<TipToMapController>("TipToMapCanvas"));
			tip.transform.SetParent(lockParent);
		}
		else
		{
			StartGame();
		}
	}

	protected void EnterModule(string screenName, bool isShowAd)
	{
		PluginManager.Instance.EnterModule(screenName, isShowAd);
	}

	protected void ShowSimulateBanner()
	{
		if (LockManager.Instance.IsFullUnlocked() || LockManager.Instance.IsNoAdsUnlocked())
		{
			return;
		}
		PluginManager.Instance.ShowBanner();
	}

	protected IEnumerator PlayOnEnterEffectByDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioManager.Instance.PlaySoundEffect(_onEnterEffect);
	}

	protected virtual void CheckHideShop(GameObject[] arrayLockItem)
	{
		if (null == arrayLockItem || !LockManager.Instance.IsFullUnlocked())
		{
			return;
		}
		for (int i = 0; i < arrayLockItem.Length; i++)
		{
			arrayLockItem[i].SetActive(false);
		}
	}
}
