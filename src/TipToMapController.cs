/*
 * Confirmation popup whose yes button closes it and loads the map through a loading prefab.
 */
using UnityEngine;

public class TipToMapController : BasePopupScene {
    protected override void Init() {
        base.Init();
    }

	public void OnClickYes() {
		Close();
		Loading loading = Instantiate (Resources.Load<Loading> ("LoadingCustom"));
		loading._nextSceneName = "SceneMap";
	}
}
