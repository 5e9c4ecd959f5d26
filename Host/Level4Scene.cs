// Builds SceneLevel4 (practice, match and result) on sceneLoaded, as the editor's scene holds it.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Build fills the view and canvas controllers' fields while their roots are inactive, then
	/// wakes camera, manager, view and canvas together.
	/// </summary>
	static class Level4Scene
	{
		public static void Build()
		{
			Camera camera = Host.Build.Camera();
			SceneLevel4Manager manager = Scenes.Manager<SceneLevel4Manager>(LockManager.SCENE_TYPE.LEVEL_4);

			GameObject viewRoot = Host.Build.Root("View");
			Level4ViewController view = viewRoot.AddComponent<Level4ViewController>();
			// The view's _view is its own root transform.
			view._view = viewRoot.transform;
			view._modelParent = Host.Build.Obj("ModelParent", viewRoot.transform).transform;
			// Clip lengths go through Build.Clip at 1000 samples a second. For example, the 0.8 s
			// countdown clips hold 800 samples and the 2 s lines hold 2000.
			view._mcVOMatchDone = Host.Build.Clip("mc_vo_match_done", 2f);
			view._mcVOShowScore = Host.Build.Clip("mc_vo_show_score", 2f);
			view._mcVO3 = Host.Build.Clip("mc_vo_3", 0.8f);
			view._mcVO2 = Host.Build.Clip("mc_vo_2", 0.8f);
			view._mcVO1 = Host.Build.Clip("mc_vo_1", 0.8f);
			view._mcVOYouLose = Host.Build.Clip("mc_vo_you_lose", 2f);
			view._mcVOYouWin = Host.Build.Clip("mc_vo_you_win", 2f);
			view._audience = Host.Build.Obj("Audience", viewRoot.transform).transform;
			view._audience.gameObject.AddComponent<SpriteRenderer>().enabled = false;
			view._cheerSound = Host.Build.Clip("cheer", 3f);
			Transform stage = Host.Build.Obj("Stage", viewRoot.transform).transform;

			GameObject root = Host.Build.Root("Canvas", true);
			// manager.OnClickNext becomes the persistent listener of the canvas's Next button.
			Level4CanvasController canvas = Host.Build.Canvas<Level4CanvasController>(root, manager.OnClickNext);
			manager._canvasController = canvas;
			canvas._missionController = root.AddComponent<MissionController>();
			canvas._viewController = view;
			canvas._arrayUIBtn = new RectTransform[0];
			// The stage pieces use Level3 paths, and their URLs keep a {0} slot that this code
			// leaves unfilled.
			canvas._backdrop = StagePiece("Backdrop", stage, "Level3/Backdrop/{0}.png");
			canvas._floor = StagePiece("Floor", stage, "Level3/Floor/{0}.png");
			canvas._soundboxLeft = StagePiece("SoundboxLeft", stage, "Level3/Soundbox/{0}.png");
			canvas._soundboxRight = StagePiece("SoundboxRight", stage, "Level3/Soundbox/{0}.png");
			canvas._lighting = StagePiece("Lighting", stage, "Level3/Lighting/{0}.png");

			canvas._bench = Host.Build.Rect("Bench", root.transform, new Vector2(0, -654));
			canvas._poseBtn = Host.Build.Rect("PoseBtn", canvas._bench);
			// Makes four pose buttons named "1" to "4", each calling canvas.OnClickPos. Each has a
			// Pose image with its own kit URL and a Progress image starting at fill 0.
			for (int i = 1; i <= 4; i++)
			{
				KTButton pose = Host.Build.Button(i.ToString(), canvas._poseBtn, canvas.OnClickPos);
				pose.Rt().sizeDelta = new Vector2(200, 200);
				Host.Build.Kit(Host.Build.Image("Pose", pose.transform), "Level4/Pose/{0}/" + i + ".png");
				Host.Build.Image("Progress", pose.transform).fillAmount = 0f;
			}
			// The music button starts inactive at (400, 200).
			canvas._btnChangeMusic = Host.Build.Button("BtnChangeMusic", root.transform, canvas.ChangeMusic, new Vector2(400, 200), false).Rt();
			canvas._searchTip = Host.Build.Image("SearchTip", root.transform, new Vector2(0, 250), false).gameObject;
			Host.Build.Rect("Tip", canvas._searchTip.transform).gameObject.AddComponent<Text>();

			canvas._resultView = Host.Build.Rect("ResultView", root.transform, default(Vector2), false).gameObject;
			canvas._resultLeft = ResultSide("Left", canvas._resultView.transform, -600);
			canvas._resultRight = ResultSide("Right", canvas._resultView.transform, 600);
			canvas._resultCountDown = Host.Build.Rect("CountDown", canvas._resultView.transform);
			for (int i = 1; i <= 3; i++)
			{
				// The countdown images "1" to "3" exist but start disabled.
				Host.Build.Image(i.ToString(), canvas._resultCountDown).enabled = false;
			}
			canvas._rate1 = Hidden("Rate1", canvas._resultView.transform);
			canvas._rate2 = Hidden("Rate2", canvas._resultView.transform);
			// The win animations hang under the view root, not the canvas.
			canvas._winAnim = Host.Build.Obj("WinAnim", viewRoot.transform).transform;
			Host.Build.Obj("1", canvas._winAnim).AddComponent<DragonBones.UnityArmatureComponent>();
			Host.Build.Obj("2", canvas._winAnim).AddComponent<DragonBones.UnityArmatureComponent>();

			canvas._practiceVOBallet = Host.Build.Clip("practice_vo_ballet", 2f);
			canvas._practiceVOHiphop = Host.Build.Clip("practice_vo_hiphop", 2f);
			canvas._ratingEffect = Host.Build.Clip("rating", 3f);
			canvas._rateDoneEffect = Host.Build.Clip("rate_done", 1f);
			canvas._cheerEffect = Host.Build.Clip("cheer_result", 2f);
			canvas._cheerInLoopEffect = Host.Build.Clip("cheer_in_loop", 1f);
			// Activate moves the blocker and the Next button to the end first, then wakes the
			// roots.
			Host.Build.Activate(camera, manager, view, canvas);
			// Moved after the blocker and the Next button, the music button comes later in drawing
			// order than the blocker, so GameRunner's blocker check never refuses a click on it.
			canvas._btnChangeMusic.SetAsLastSibling();
		}

		/// <summary>
		/// The SpriteRenderer and the preload kit sit on the same stage object.
		/// </summary>
		static ResPreloadKit StagePiece(string name, Transform stage, string url)
		{
			GameObject piece = Host.Build.Obj(name, stage);
			piece.AddComponent<SpriteRenderer>();
			return Host.Build.Kit(piece.transform, url);
		}

		/// <summary>
		/// Disables only the Image and leaves the object active, so Show lists it marked " hidden".
		/// </summary>
		static RectTransform Hidden(string name, Transform parent)
		{
			Image image = Host.Build.Image(name, parent);
			image.enabled = false;
			return image.Rt();
		}

		/// <summary>
		/// Builds one result side: a title with You and Name images switched off, a Frame holding a
		/// Text, and ten hidden bar segments. Left sits at x -600, Right at x 600. The segments go
		/// 20 apart, Bar1 at y 0 up to Bar10 at y 180.
		/// </summary>
		static RectTransform ResultSide(string name, Transform parent, float x)
		{
			RectTransform side = Host.Build.Rect(name, parent, new Vector2(x, 0));
			RectTransform title = Host.Build.Rect("Title", side, new Vector2(0, 200));
			Host.Build.Image("You", title, default(Vector2), false);
			Host.Build.Image("Name", title, default(Vector2), false);
			Host.Build.Rect("Text", Host.Build.Image("Frame", side).transform).gameObject.AddComponent<Text>();
			RectTransform bar = Host.Build.Rect("Bar", side, new Vector2(0, -100));
			for (int i = 0; i < 10; i++)
			{
				Hidden("Bar" + (i + 1), bar).anchoredPosition = new Vector2(0, 20 * i);
			}
			return side;
		}
	}
}
