// Builds the opening and the map scenes on sceneLoaded, as the editor's scene files would hold them,
// and hands the level scenes to their own builders.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Each case builds one scene's objects in code; the opening and map scenes are built here, and
	/// the level scenes are built by their own builders.
	/// </summary>
	static class Scenes
	{
		public static void Build(string sceneName)
		{
			// A name with no case builds nothing, so an unknown scene is left empty.
			switch (sceneName)
			{
				case "SceneOpening":
					Opening();
					break;
				case "SceneMap":
					Map();
					break;
				case "SceneLevel4":
					Level4Scene.Build();
					break;
				case "SceneLevel5":
					Level5Scene.Build();
					break;
				case "SceneLevel6":
					Level6Scene.Build();
					break;
			}
		}

		/// <summary>The manager object of a scene, with its button manager.</summary>
		public static T Manager<T>(LockManager.SCENE_TYPE sceneType) where T : GameSceneManager
		{
			// The ButtonManager sits on the same root as the manager. An empty _arrayLockItem
			// gives CheckHideShop no shop items to hide.
			GameObject root = Host.Build.Root("Manager");
			T manager = root.AddComponent<T>();
			manager._sceneType = sceneType;
			manager._onEnterEffect = Host.Build.Clip("enter_effect", 1f);
			manager._buttonManager = root.AddComponent<ButtonManager>();
			manager._arrayLockItem = new GameObject[0];
			return manager;
		}

		static void Opening()
		{
			Camera camera = Host.Build.Camera();
			// LOGO is below LEVEL_1, so IsSceneLocked never locks this scene.
			SceneOpeningManager manager = Manager<SceneOpeningManager>(LockManager.SCENE_TYPE.LOGO);
			GameObject view = Host.Build.Root("View");
			GameObject root = Host.Build.Root("Canvas", true);
			// OnClickNext is handed to the canvas here, and it leads to the manager's ToNextScene.
			OpeningCanvasController canvas = Host.Build.Canvas<OpeningCanvasController>(root, manager.OnClickNext);
			manager._canvasController = canvas;
			canvas._modelParent = Host.Build.Obj("ModelParent", view.transform).transform;
			canvas._selectArea = Host.Build.Obj("SelectArea", view.transform, new Vector3(0, -3.37f, 0)).transform;
			canvas._mcVO = Host.Build.Clip("mc_vo_opening", 3f);
			canvas._tipBallet = Host.Build.Image("TipBallet", root.transform, new Vector2(-300, 200)).Rt();
			canvas._tipHiphop = Host.Build.Image("TipHiphop", root.transform, new Vector2(300, 200)).Rt();
			// These two are the canvas's UI buttons, so SetUIBtnShow shows or hides both together.
			// Ballet sits at x -300 and hiphop at 300, under their tips.
			canvas._arrayUIBtn = new[]
			{
				(RectTransform)Host.Build.Button("BtnBallet", root.transform, canvas.SelectBallet, new Vector2(-300, -200), false).transform,
				(RectTransform)Host.Build.Button("BtnHiphop", root.transform, canvas.SelectHiphop, new Vector2(300, -200), false).transform,
			};
			Host.Build.Activate(camera, manager, view.transform, root.transform);
		}

		/// <summary>
		/// The order must match the actions array in LevelButtonParent, because index i pairs
		/// LevelButtons[i] with actions[i]. Reordering one without the other wires buttons to the
		/// wrong level.
		/// </summary>
		static readonly string[] LevelButtons = { "Makeup", "Dressup", "StageDesign", "SkillPractice", "Doctor", "Gym" };

		static void Map()
		{
			Camera camera = Host.Build.Camera();
			// MAP is below LEVEL_1 too, so this scene is never locked.
			SceneMapManager manager = Manager<SceneMapManager>(LockManager.SCENE_TYPE.MAP);
			manager._voFirstToMap = Host.Build.Clip("vo_first_to_map", 2f);
			manager._voLevel6ToMap = Host.Build.Clip("vo_level6_to_map", 2f);
			GameObject view = Host.Build.Root("View");
			GameObject root = Host.Build.Root("Canvas", true);
			// The map canvas gets a null callback, so it is given no Next action.
			MapCanvasController canvas = Host.Build.Canvas<MapCanvasController>(root, null);
			manager._canvasController = canvas;
			canvas._modelParent = Host.Build.Obj("ModelParent", view.transform).transform;
			// The switch is the map's only UI button. Its knob image is made its child, so the
			// knob is shown and hidden with it.
			RectTransform btnSwitch = (RectTransform)Host.Build.Button("BtnSwitch", root.transform, canvas.OnClickSwitchRole, new Vector2(400, 300)).transform;
			canvas._switchImage = Host.Build.Image("SwitchKnob", btnSwitch).Rt();
			canvas._arrayUIBtn = new[] { btnSwitch };
			canvas._showEntryParticle = Host.Build.Particle("EntryParticle", root.transform);
			// Both dancers get separate sets of six buttons, wired to the same six canvas
			// callbacks.
			canvas._balletBtn = LevelButtonParent("BalletBtn", root.transform, canvas);
			canvas._hiphopBtn = LevelButtonParent("HiphopBtn", root.transform, canvas);
			Host.Build.Activate(camera, manager, view.transform, root.transform);
		}

		static GameObject LevelButtonParent(string name, Transform parent, MapCanvasController canvas)
		{
			RectTransform buttons = Host.Build.Rect(name, parent);
			UnityEngine.Events.UnityAction[] actions = { canvas.OnClickMakeup, canvas.OnClickDressup, canvas.OnClickStageDesign,
				canvas.OnClickSkillPractice, canvas.OnClickDoctor, canvas.OnClickGym };
			for (int i = 0; i < LevelButtons.Length; i++)
			{
				// x = -375 + 150 * i, so i = 0 gives -375 and i = 5 gives 375: six buttons 150
				// apart, centred on 0, all at y -250.
				RectTransform level = Host.Build.Rect(LevelButtons[i], buttons, new Vector2(-375 + 150 * i, -250));
				// Every level holds a child named Btn and one named Icon, so they are told apart
				// only by their parent.
				Host.Build.Button("Btn", level, actions[i]);
				Host.Build.Image("Icon", level);
			}
			return buttons.gameObject;
		}
	}
}
