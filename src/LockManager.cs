/// <summary>
/// Which scenes and purchases are open. Purchase answers come from PluginManager only.
/// </summary>
public class LockManager
{
	public enum SCENE_TYPE
	{
		NONE,
		LOGO,
		MAP,
		LEVEL_1,
		LEVEL_2,
		LEVEL_3,
		LEVEL_4,
		LEVEL_5,
		LEVEL_6
	}

	static LockManager _instance = null;
	public static LockManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LockManager();
			}
			return _instance;
		}
	}

	public bool IsFullUnlocked()
	{
		return PluginManager.Instance.IsPurchased(GameManager.Instance.KEY_FULL);
	}

	public bool IsNoAdsUnlocked()
	{
		return PluginManager.Instance.IsPurchased(GameManager.Instance.KEY_NOADS);
	}

	/// <summary>
	/// Level n stays locked while the current dancer's passed level is below n - 1, the same rule
	/// that lights the map's buttons. Other scenes are never locked.
	/// </summary>
	public bool IsSceneLocked(SCENE_TYPE sceneType)
	{
		if (sceneType < SCENE_TYPE.LEVEL_1)
		{
			return false;
		}
		int level = sceneType - SCENE_TYPE.LEVEL_1 + 1;
		return GameManager.Instance.RolePassedLevelIndex < level - 1;
	}
}
