// Builds SceneLevel6 (the tap game) on sceneLoaded, and registers its prefabs: the tap button, its
// particle and tip, and the game-over popup.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// RegisterPrefabs must run before Build, because Build loads the tap button prefab from
	/// Resources.
	/// </summary>
	static class Level6Scene
	{
		public static void RegisterPrefabs()
		{
			// The particle and tip prefabs come first because the tap button prefab refers to
			// both.
			GameObject particle = Host.Build.Root("TapParticle", true);
			particle.AddComponent<Particle2DUGUI>();
			Resources.Add("Level6/TapParticle", particle);
			GameObject tip = Host.Build.Root("TapTip", true);
			tip.AddComponent<Image>();
			Resources.Add("Level6/TapTip", tip);

			GameObject button = Host.Build.Root("TapBtn", true);
			button.AddComponent<Image>();
			KTButton kt = button.AddComponent<KTButton>();
			DanceTapBtn dance = button.AddComponent<DanceTapBtn>();
			dance._tapParticlePrefab = particle;
			dance._tipPrefab = tip;
			// Two persistent listeners: the button's OnDown calls SetTap and its OnClick calls
			// OnTap.
			UnityEventTools.AddPersistentListener(kt.OnDown, dance.SetTap);
			UnityEventTools.AddPersistentListener(kt.OnClick, dance.OnTap);
			Resources.Add("Level6/TapBtn", button);

			GameOverController gameOver = Host.Build.Popup<GameOverController>("GameOverCanvas");
			Transform popup = gameOver._popup.transform;
			// Three buttons, to match, to map and to change, each with a preload kit for its
			// image.
			gameOver._arrayBtnPreloadKit = new[]
			{
				Host.Build.Kit(Host.Build.Button("BtnToMatch", popup, gameOver.OnClickToMatch, new Vector2(-200, -150)), "Level6/GameOver/{0}/ToMatch.png"),
				Host.Build.Kit(Host.Build.Button("BtnToMap", popup, gameOver.OnClickToMap, new Vector2(0, -150)), "Level6/GameOver/{0}/ToMap.png"),
				Host.Build.Kit(Host.Build.Button("BtnToChange", popup, gameOver.OnClickToChange, new Vector2(200, -150)), "Level6/GameOver/{0}/ToChange.png"),
			};
			Resources.Add("GameOverCanvas", gameOver.gameObject);
		}

		public static void Build()
		{
			Camera camera = Host.Build.Camera();
			SceneLevel6Manager manager = Scenes.Manager<SceneLevel6Manager>(LockManager.SCENE_TYPE.LEVEL_6);

			GameObject viewRoot = Host.Build.Root("View");
			Level6ViewController view = viewRoot.AddComponent<Level6ViewController>();
			view._view = viewRoot.transform;
			view._modelParent = Host.Build.Obj("ModelParent", viewRoot.transform).transform;

			GameObject root = Host.Build.Root("Canvas", true);
			// With null onNext no Next button is made. _btnNext stays null, which Activate checks
			// for.
			Level6CanvasController canvas = Host.Build.Canvas<Level6CanvasController>(root, null);
			manager._canvasController = canvas;
			canvas._viewController = view;
			canvas._arrayUIBtn = new RectTransform[0];
			RectTransform tapArea = Host.Build.Rect("TapArea", root.transform);
			canvas._tapBtnParent = Host.Build.Rect("TapBtnParent", tapArea);
			Host.Build.Rect("Tip", tapArea);
			// Available because GameRunner.Start calls Prefabs.Register before it loads the scene.
			canvas._tapBtnPrefab = Resources.Load<GameObject>("Level6/TapBtn");
			canvas._targetPosParent = Host.Build.Rect("TargetPos", root.transform);
			for (int i = 0; i < 6; i++)
			{
				// Six target positions in two rows of three: x is -300, 0 or 300, and y is 150 for
				// the first three and -150 for the rest. For example, Pos5 (i = 4) is at (0,
				// -150).
				Host.Build.Rect("Pos" + (i + 1), canvas._targetPosParent, new Vector2(-300 + 300 * (i % 3), i < 3 ? 150 : -150));
			}
			canvas._pBar = Host.Build.Rect("ProgressBar", root.transform, new Vector2(0, 320));
			canvas._progressBar = Host.Build.Image("Fill", canvas._pBar);
			// The progress fill starts empty.
			canvas._progressBar.fillAmount = 0f;
			canvas._doneParticle = Host.Build.Particle("DoneParticle", root.transform);
			canvas._doneSound = Host.Build.Clip("level6_done", 2f);
			Host.Build.Activate(camera, manager, view, canvas);
		}
	}
}
