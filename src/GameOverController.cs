/*
 * Game-over popup: on wake it fills the current role into its button asset URLs, on init it
 * records progress and flags the map's rate-us prompt, and each button closes it and spawns a
 * loading prefab aimed at the next scene.
 */
using UnityEngine;
using DG.Tweening;

public class GameOverController : BasePopupScene {
	public ResPreloadKit[] _arrayBtnPreloadKit;

	protected override void Awake () {
		for (int i = 0; i < _arrayBtnPreloadKit.Length; i++) {
			ResPreloadKit kit = _arrayBtnPreloadKit [i];
			// The stored URL is treated as a format string and overwritten, so a {0} in it becomes
			// the role name.
			kit._asset.url = string.Format (kit._asset.url, GameManager.Instance.Role.ToString ());
		}
		base.Awake ();
	}

	private void InitPreload() {
	}

    protected override void Init() {
        base.Init();
		// Raises the index to at least 6: 3 becomes 6, while 9 is kept.
		if (GameManager.Instance.RolePassedLevelIndex <= 6) {
			GameManager.Instance.RolePassedLevelIndex = 6;
		}
		GameManager.Instance._showRateUsOnMap = true;
    }

	public void OnClickToMatch() {
		Close ();
		Loading loading = Instantiate (Resources.Load<Loading> ("LoadingCustom"));
		loading._nextSceneName = "SceneLevel4";
	}

	public void OnClickToMap() {
		Close ();
		Loading loading = Instantiate (Resources.Load<Loading> ("LoadingCustom"));
		loading._nextSceneName = "SceneMap";
	}

	public void OnClickToChange() {
		Close ();
		if (GameManager.RoleType.Ballet == GameManager.Instance.Role) {
			GameManager.Instance.Role = GameManager.RoleType.Hiphop;
		} else {
			GameManager.Instance.Role = GameManager.RoleType.Ballet;
		}
		Loading loading = Instantiate (Resources.Load<Loading> ("LoadingCustom"));
		loading._nextSceneName = "SceneMap";
	}
}
