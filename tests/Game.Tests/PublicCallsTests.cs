// The public calls that no level here calls: saved progress, the sidebar sound, picture saving, the
// network overlay and the painter extension.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PublicCallsTests
	{
		[Fact]
		public void ProgressMovesForwardIsKeptPerDancerAndReadBackByALaterRun()
		{
			// Each Play gets its own empty temporary data folders, so progress starts unsaved, and
			// every later Start in this block reuses the same persistent folder, which is how
			// values are read back by a later run.
			using (var play = new Play())
			{
				play.Start("SceneMap");
				GameManager game = GameManager.Instance;
				// A fresh save is expected to report stage backdrop 1.
				Assert.Equal(1, game.StageBackdropIndex);
				// Lower values are ignored: setting 4 then 2 leaves 4, and passing 3 then 1 leaves
				// 3, so both level indexes only move forward.
				game.CurrentLevelIndex = 4;
				game.CurrentLevelIndex = 2;
				game.PassLevelIndex = 3;
				game.PassLevelIndex = 1;
				Assert.Equal(4, game.CurrentLevelIndex);
				Assert.Equal(3, game.PassLevelIndex);
				// AllLevelPass is static and makes the current level read 100 without losing the
				// stored 4, so it is switched off again before the reads that follow.
				GameManager.AllLevelPass = true;
				Assert.Equal(100, game.CurrentLevelIndex);
				GameManager.AllLevelPass = false;

				// Role values belong to the current dancer: hair 305, top 2 and passed level 4 are
				// saved under Hiphop, and after switching to Ballet the hair reads 100, not 305.
				game.Role = GameManager.RoleType.Hiphop;
				game.RoleHairIndex = 305;
				game.RoleTopIndex = 2;
				game.RolePassedLevelIndex = 4;
				game.SaveRoleData();
				game.Role = GameManager.RoleType.Ballet;
				// Lip 6 is set on Ballet but never saved, and after the restart it reads 0, while
				// the saved stage floor 3 comes back.
				game.RoleLipIndex = 6;
				Assert.Equal(100, game.RoleHairIndex);
				game.StageFloorIndex = 3;
				game.SaveStageData();

				play.Start("SceneMap");
				game = GameManager.Instance;
				// Level 4 survives the restart without any explicit save call.
				Assert.Equal(4, game.CurrentLevelIndex);
				Assert.Equal(0, game.RoleLipIndex);
				Assert.Equal(305, game.GetDataValue(GameManager.RoleType.Hiphop, GameManager.ROLE_DATA.HAIR));
				Assert.Equal(2, game.GetDataValue(GameManager.RoleType.Hiphop, GameManager.ROLE_DATA.TOP));
				Assert.Equal(3, game.StageFloorIndex);

				game.Role = GameManager.RoleType.Hiphop;
				// ResetMakeupData returns Hiphop's hair to 100 and top to 0 but keeps passed level
				// 4.
				game.ResetMakeupData();
				Assert.Equal(100, game.RoleHairIndex);
				Assert.Equal(0, game.RoleTopIndex);
				Assert.Equal(4, game.RolePassedLevelIndex);

				// Reset zeroes the floor and Hiphop's passed level in memory, yet after the next
				// Start the floor is 3 and the passed level 4 again, while the level indexes read
				// back as 1 and 0.
				game.Reset();
				Assert.Equal(0, game.StageFloorIndex);
				Assert.Equal(0, game.GetDataValue(GameManager.RoleType.Hiphop, GameManager.ROLE_DATA.PASSED_LEVEL));
				play.Start("SceneMap");
				Assert.Equal(1, GameManager.Instance.CurrentLevelIndex);
				Assert.Equal(0, GameManager.Instance.PassLevelIndex);
				Assert.Equal(3, GameManager.Instance.StageFloorIndex);
				Assert.Equal(4, GameManager.Instance.GetDataValue(GameManager.RoleType.Hiphop, GameManager.ROLE_DATA.PASSED_LEVEL));
			}
		}

		[Fact]
		public void SidebarSoundPlaysOnceInThreeCallsWithoutRepeatsUntilAllSixHavePlayed()
		{
			using (var play = new Play())
			{
				// Six silent 0.2-second clips named 0 to 5 are written under Resources before the
				// scene starts.
				for (int i = 0; i < 6; i++)
				{
					play.Wav("SidebarSoundEffect/" + i, 0.2f);
				}
				play.Start("SceneMap");
				// Each of the 18 calls keeps the first "[audio]" line it printed, or null when
				// nothing played.
				var played = Enumerable.Range(0, 18).Select(i => play.Do("call GameManager.PlayRandomSidebarSoundEffect").Split('\n')
					.FirstOrDefault(l => l.StartsWith("[audio]"))).ToArray();
				Assert.Equal(6, played.Count(p => p != null));
				// Calls 0, 3, 6, 9, 12 and 15 play and the rest stay silent, so 6 of 18 play, and
				// six distinct names mean no clip repeats before all six have played.
				Assert.All(Enumerable.Range(0, 18), i => Assert.Equal(i % 3 == 0, played[i] != null));
				Assert.Equal(6, played.Where(p => p != null).Distinct().Count());

				// An index argument picks the clip, here clip 4.
				Assert.Contains("[audio] SidebarSoundEffect/4", play.Do("call GameManager.PlayRandomSidebarSoundEffect 4"));
			}
		}

		[Fact]
		public void StagePictureIsTheScaledLayersBlendedByAlpha()
		{
			using (var play = new Play())
			{
				// The layers have different sizes, 2x2, 8x8 and 4x4, so the save has to scale each
				// one to the 16x16 target: opaque red backdrop, half-transparent blue floor, fully
				// transparent green lighting.
				play.Png("Level3/Backdrop/1.png", new Color(1, 0, 0, 1), 2, 2);
				play.Png("Level3/Floor/1.png", new Color(0, 0, 1, 0.5f), 8, 8);
				play.Png("Level3/Lighting/1.png", new Color(0, 1, 0, 0), 4, 4);
				play.Png("Level3/Soundbox/1.png", Color.white);
				play.Start("SceneLevel4");
				play.Do("wait 1");
				// Hiding both soundboxes leaves only the backdrop, floor and lighting for the
				// sampled pixel.
				Play.Find<SpriteRenderer>("SoundboxLeft").enabled = false;
				Play.Find<SpriteRenderer>("SoundboxRight").enabled = false;
				var painter = new GameObject("Painter");
				painter.transform.SetParent(Play.Find("Stage").transform);
				painter.AddComponent<RenderTexturePainter>();

				// Comparing TemporaryInUse before and after checks that the save releases every
				// temporary render texture it takes.
				int temporaryInUse = RenderTexture.TemporaryInUse;
				// The arguments are the target object, the file tag and the size; the tag gives
				// tmp_stage.png in the persistent folder.
				play.Do("call GameManager.SaveTargetAsPNG Stage stage 16,16");
				Assert.Equal(temporaryInUse, RenderTexture.TemporaryInUse);
				var picture = new Texture2D(1, 1);
				picture.LoadImage(File.ReadAllBytes(Path.Combine(play.PersistentPath, "tmp_stage.png")));
				Assert.Equal(16, picture.width);
				Color pixel = picture.GetPixel(5, 9);
				// Red under half-alpha blue gives r 1 × 0.5 = 0.5 and b 1 × 0.5 = 0.5, transparent
				// green adds nothing, and alpha is expected at 0.75; rounding to two places
				// absorbs the PNG's 8-bit steps.
				Assert.Equal(new[] { 0.5f, 0f, 0.5f, 0.75f }, new[] { pixel.r, pixel.g, pixel.b, pixel.a }.Select(v => (float)System.Math.Round(v, 2)));

				play.Do("call GameManager.SaveTargetAsPNG Bench bench 16,16");
				// For the Bench target, no tmp_bench.png is expected.
				Assert.False(File.Exists(Path.Combine(play.PersistentPath, "tmp_bench.png")));
			}
		}

		[Fact]
		public void NetLoadingShowsOneOverlayOnTheMainCameraUntilRemoved()
		{
			using (var play = new Play())
			{
				play.Start("SceneMap");
				// A second Show while an overlay is up must not add another one, which Single
				// enforces.
				play.Do("wait 0.1", "call NetLoading.Show", "call NetLoading.Show");
				NetLoading first = Object.FindObjectsOfType<NetLoading>().Single();
				Assert.Same(Camera.main, first.GetComponent<Canvas>().worldCamera);

				// Remove 1 keeps the overlay for a while: it is still there 0.5 seconds later, and
				// 1.1 seconds after the call a new Show makes a different single instance.
				play.Do("call NetLoading.Remove 1", "wait 0.5");
				Assert.NotNull(Object.FindObjectOfType<NetLoading>());
				play.Do("wait 0.6", "call NetLoading.Show");
				Assert.NotSame(first, Object.FindObjectsOfType<NetLoading>().Single());
			}
		}

		[Fact]
		public void PainterTakesTheSpriteAsItsSourceAndShowsTheFinishedPicture()
		{
			using (var play = new Play())
			{
				play.Start("SceneMap");
				play.Do("wait 0.1");
				var red = new Texture2D(2, 2);
				red.SetPixels(Enumerable.Repeat(new Color(1, 0, 0, 1), 4).ToArray());
				var blue = new Texture2D(2, 2);
				blue.SetPixels(Enumerable.Repeat(new Color(0, 0, 1, 1), 4).ToArray());
				// Shown has no source and an enabled sprite, while Other already has blue as its
				// source and a disabled renderer.
				var shown = new GameObject("Shown").AddComponent<SpriteRenderer>();
				shown.sprite = Sprite.Create(red, new Rect(0, 0, 2, 2), Vector2.zero);
				var painter = shown.gameObject.AddComponent<RenderTexturePainter>();
				painter.canvasWidth = painter.canvasHeight = 4;
				var other = new GameObject("Other").AddComponent<SpriteRenderer>();
				other.sprite = Sprite.Create(red, new Rect(0, 0, 2, 2), Vector2.zero);
				other.enabled = false;
				var kept = other.gameObject.AddComponent<RenderTexturePainter>();
				kept.sourceTexture = blue;
				kept.canvasWidth = kept.canvasHeight = 4;

				// The Shown painter takes the red sprite texture as its source, sets isShowSource
				// and isInited, and loses its SpriteRenderer, while Kept keeps blue and
				// isShowSource stays false.
				painter.SetSpriteRendererToSourceTexture();
				kept.SetSpriteRendererToSourceTexture();
				Assert.Same(red, painter.sourceTexture);
				Assert.True(painter.isShowSource && painter.isInited);
				Assert.Null(painter.GetComponent<SpriteRenderer>());
				Assert.Same(blue, kept.sourceTexture);
				Assert.False(kept.isShowSource);

				// Kept's canvas reads alpha 0 at (1,1) until ResetPainter, then reads 1, matching
				// the opaque blue source.
				var read = new Texture2D(4, 4);
				RenderTexture.active = kept.renderTexture;
				read.ReadPixels(new Rect(0, 0, 4, 4), 0, 0);
				Assert.Equal(0f, read.GetPixel(1, 1).a);
				kept.ResetPainter();
				read.ReadPixels(new Rect(0, 0, 4, 4), 0, 0);
				Assert.Equal(1f, read.GetPixel(1, 1).a);
				// The Shown painter's 4x4 canvas already holds red at (3,3) from the 2x2 source.
				RenderTexture.active = painter.renderTexture;
				read.ReadPixels(new Rect(0, 0, 4, 4), 0, 0);
				Assert.Equal(1f, read.GetPixel(3, 3).r);
			}
		}
	}
}
