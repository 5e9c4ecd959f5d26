// Level 5: the injection, wound and x-ray tools and the bone popup, dragged and tapped as a player would.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class Level5Tests
	{
		static Play StartLevel()
		{
			var play = new Play();
			play.Start("SceneLevel5");
			// Each test starts after 0.5 simulated seconds of the scene.
			play.Do("wait 0.5");
			return play;
		}

		[Fact]
		public void SyringeSnapsToTheTargetAndEmptiesInThreeTaps()
		{
			using (var play = StartLevel())
			{
				// When the syringe is dropped on InjectTarget, it is reported on target and the
				// Injecter then sits at (95, 207).
				string output = play.Do("drag Syringe InjectTarget", "wait 0.5");
				Assert.Contains("[level5] Injection on target", output);
				Assert.DoesNotContain("not done", output);
				Assert.Equal(new Vector2(95, 207), Play.Find<RectTransform>("Injecter").anchoredPosition);

				// Each tap, followed by 1.5 seconds, lowers the liquid fill by 0.3, from 0.6 down
				// to 0, compared to three decimals. After the third tap the injection is done and
				// the Injecter moves to (2000, 2000).
				float[] fills = { 0.6f, 0.3f, 0f };
				for (int i = 0; i < 3; i++)
				{
					output = play.Do("click Injecter", "wait 1.5");
					Assert.Equal(fills[i], Play.Find<Image>("Injecter/Liquid").fillAmount, 3);
				}
				Assert.Contains("[level5] injection done", output);
				Assert.Equal(new Vector2(2000, 2000), Play.Find<RectTransform>("Injecter").anchoredPosition);
			}
		}

		[Fact]
		public void SyringeLetGoShortOfTheTargetIsNotDone()
		{
			using (var play = StartLevel())
			{
				// InjectTip is short of InjectTarget, so a drop there counts as not done.
				Assert.Contains("[level5] injection not done", play.Do("drag Syringe InjectTip"));
			}
		}

		[Fact]
		public void CottonHeldOnEachWoundTreatsItThenContactsDoNothing()
		{
			using (var play = StartLevel())
			{
				// The number after the target is how long the cotton is held there. At 0.5 nothing
				// is treated. At 1.2 the wound is treated and removed, and WoundTip shows at (100,
				// 1, 0).
				Assert.DoesNotContain("treated", play.Do("drag Cotton Wound1 0.5"));
				string output = play.Do("drag Cotton Wound1 1.2");
				Assert.Contains("[level5] wound 1 treated", output);
				Assert.Null(Play.Find("Wound1"));
				Assert.True(Play.Find<SpriteRenderer>("WoundTip").enabled);
				Assert.Equal(new Vector3(100, 1, 0), Play.Find("WoundTip").transform.localPosition);

				// Once wounds 3 and 2 are also treated, all three are done and WoundTip is hidden.
				output = play.Do("drag Cotton Wound3 1.2", "drag Cotton Wound2 1.2");
				Assert.Contains("[level5] wound 3 treated", output);
				Assert.Contains("[level5] wound 2 treated", output);
				Assert.Contains("[level5] wounds done", output);
				Assert.False(Play.Find<SpriteRenderer>("WoundTip").enabled);

				// After that, holding the cotton on another target gives no particle and no sound.
				output = play.Do("drag Cotton InjectTarget 1.2");
				Assert.DoesNotContain("[particle]", output);
				Assert.DoesNotContain("[audio]", output);
			}
		}

		[Fact]
		public void ScannerOnTheTargetOpensTheBonePopupAndClosingItEarlyIsNotDone()
		{
			using (var play = StartLevel())
			{
				play.Do("drag Scanner XRayTarget", "wait 1.5");
				Assert.NotNull(Object.FindObjectOfType<Level5BoneController>());

				// Closing the popup before any piece is placed removes it and reports the x-ray as
				// not done.
				string output = play.Do("click BtnClose", "wait 0.5");
				Assert.Null(Object.FindObjectOfType<Level5BoneController>());
				Assert.Contains("[level5] x-ray not done", output);
			}
		}

		[Fact]
		public void BonePiecesScatterAndEachPlacedPieceLightsItsBoneUntilThePopupCloses()
		{
			using (var play = StartLevel())
			{
				string output = play.Do("drag Scanner XRayTarget", "wait 4");
				// Counted line by line: one bone_crack for each of the five scattered pieces, with
				// Piece1 landing at (-231, 0).
				Assert.Equal(5, output.Split('\n').Count(l => l.Contains("[audio] bone_crack")));
				Assert.Equal(new Vector2(-231, 0), Play.Find<RectTransform>("Piece1").anchoredPosition);
				Assert.True(Play.Find<Image>("Popup/Tip").enabled);

				// A piece lights its own bone, not the slot's. Piece2 in Slot1 shows Whole2, is
				// removed, and fills the progress to 0.2, which is one of five.
				play.Do("drag Piece2 Slot1", "wait 2.5");
				Assert.True(Play.Find<SpriteRenderer>("Whole2").enabled);
				Assert.Null(Play.Find("Piece2"));
				Assert.Equal(0.2f, Play.Find<Image>("Popup/Progress").fillAmount, 3);
				// Slot1 is already taken, so dropping Piece1 there gives no bone_put sound.
				Assert.DoesNotContain("bone_put", play.Do("drag Piece1 Slot1", "wait 2.5"));

				// Placing the last piece closes the popup by itself and reports the x-ray as done.
				output = play.Do("drag Piece1 Slot2", "wait 2.5", "drag Piece3 Slot3", "wait 2.5", "drag Piece4 Slot4", "wait 2.5", "drag Piece5 Slot5", "wait 3");
				Assert.Null(Object.FindObjectOfType<Level5BoneController>());
				Assert.Contains("[level5] x-ray done", output);
			}
		}
	}
}
