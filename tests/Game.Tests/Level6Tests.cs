// Level 6: the tap game and the game-over popup, run as a player would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class Level6Tests
	{
		static Play StartLevel()
		{
			// Registers three "Other" and eight Ballet tap-button sprites, the four tip sprites
			// and four half-second tip voices. The passed level is set to 5 after Start, and
			// finishing the game must raise it to 6.
			var play = new Play();
			play.Png(Enumerable.Range(1, 3).Select(i => "Level6/TapBtn/Other/" + i + ".png")
				.Concat(Enumerable.Range(1, 8).Select(i => "Level6/TapBtn/Ballet/" + i + ".png"))
				.Concat(new[] { "Good", "Cool", "Perfect", "Miss" }.Select(t => "Level6/Tip/" + t + ".png")).ToArray());
			foreach (string tip in new[] { "Good", "Cool", "Perfect", "Miss" })
			{
				play.Wav("Level6/TapVO/" + tip, 0.5f);
			}
			play.Start("SceneLevel6");
			GameManager.Instance.RolePassedLevelIndex = 5;
			return play;
		}

		static List<DanceTapBtn> Visible()
		{
			// A button counts as shown only while its Image is enabled.
			return UnityEngine.Object.FindObjectsOfType<DanceTapBtn>().Where(b => b.GetComponent<Image>().enabled).ToList();
		}

		/// <summary>Taps each button as it comes until the given number of hits; returns each tap's output.</summary>
		static List<string> TapHits(Play play, int hits)
		{
			var outputs = new List<string>();
			// Each try waits 0.1 seconds and then taps, and refused taps are dropped. After 3000
			// tries, which is 300 simulated seconds, the list may hold fewer than the hits asked
			// for.
			for (int tries = 0; outputs.Count < hits && tries < 3000; tries++)
			{
				string output = play.Do("wait 0.1", "tap");
				if (!output.Contains("refused"))
				{
					outputs.Add(output);
				}
			}
			return outputs;
		}

		[Fact]
		public void TapGameFillsTheBarToTheEndAndOpensTheGameOverPopup()
		{
			using (var play = StartLevel())
			{
				play.Do("wait 4");
				// At 4 seconds the bar is at y 520 and no button shows. By 6 seconds it has come
				// down to 320.
				Assert.Equal(520f, Play.Find<RectTransform>("ProgressBar").anchoredPosition.y);
				Assert.Empty(Visible());
				play.Do("wait 2");
				Assert.Equal(320f, Play.Find<RectTransform>("ProgressBar").anchoredPosition.y);

				string first = TapHits(play, 1)[0] + play.Do("wait 2");
				Assert.Matches(@"\[particle\] TapParticle", first);
				// One hit out of thirty fills 1/30 of the bar.
				Assert.Equal(1f / 30f, Play.Find<Image>("ProgressBar/Fill").fillAmount, 3);

				// 5.5 seconds without a tap give a Miss voice and a fall, and the fill stays at
				// 1/30.
				string missed = play.Do("wait 5.5");
				Assert.Contains("[audio] Level6/TapVO/Miss", missed);
				Assert.Contains("[anim] Ballet: fall", missed);
				Assert.Equal(1f / 30f, Play.Find<Image>("ProgressBar/Fill").fillAmount, 3);

				// 29 more hits make thirty. The bar is full, the buttons are hidden, the bar goes
				// back to y 520 and exactly one game-over popup opens.
				TapHits(play, 29);
				string end = play.Do("wait 2.5");
				Assert.Equal(1f, Play.Find<Image>("ProgressBar/Fill").fillAmount);
				Assert.Empty(Visible());
				Assert.Equal(520f, Play.Find<RectTransform>("ProgressBar").anchoredPosition.y);
				Assert.Contains("[particle] DoneParticle", end);
				Assert.Contains("[audio] level6_done", end);
				Assert.Single(UnityEngine.Object.FindObjectsOfType<GameOverController>());
			}
		}

		[Fact]
		public void GameOverRaisesTheLevelAndLeadsToTheMatchTheMapOrTheOtherDancer()
		{
			foreach (string button in new[] { "BtnToMatch", "BtnToMap", "BtnToChange" })
			{
				using (var play = StartLevel())
				{
					play.Do("wait 5.5");
					TapHits(play, 30);
					play.Do("wait 2.5");
					// Finishing raises the passed level from 5 to 6 and sets the rate-us flag for
					// the map.
					Assert.Equal(6, GameManager.Instance.RolePassedLevelIndex);
					Assert.True(GameManager.Instance._showRateUsOnMap);

					string output = play.Do("click " + button, "wait 0.5");
					Assert.Contains(button == "BtnToMatch" ? "[scene] SceneLevel4" : "[scene] SceneMap", output);
					// BtnToMatch loads SceneLevel4 and the other two buttons load the map. Only
					// BtnToChange switches the role from Ballet to Hiphop.
					Assert.Equal(button == "BtnToChange" ? GameManager.RoleType.Hiphop : GameManager.RoleType.Ballet, GameManager.Instance.Role);
				}
			}
		}

		[Fact]
		public void SuccessVoicePlaysOnEveryFifthHit()
		{
			using (var play = StartLevel())
			{
				play.Do("wait 5.5");
				List<string> taps = TapHits(play, 10);
				// A tap's 1-based number is kept when its output has a Good, Cool or Perfect
				// voice. Over ten hits, only the 5th and 10th may have one.
				int[] voiced = taps.Select((output, i) => System.Text.RegularExpressions.Regex.IsMatch(output, @"TapVO/(Good|Cool|Perfect)") ? i + 1 : 0).Where(i => i > 0).ToArray();
				Assert.Equal(new[] { 5, 10 }, voiced);
			}
		}

		[Fact]
		public void HitsAfterTheThirtiethAreIgnored()
		{
			using (var play = StartLevel())
			{
				play.Do("wait 5.5");
				TapHits(play, 29);
				// After 29 hits, this waits until two buttons show, taps once, and then calls the
				// second button's callback directly as an extra hit. The extra hit must change
				// neither the full bar nor the single popup.
				for (int tries = 0; Visible().Count < 2 && tries < 100; tries++)
				{
					play.Do("wait 0.1");
				}
				DanceTapBtn late = Visible()[1];
				play.Do("tap", "wait 2.5");
				late.IsDoneCallback(true);
				play.Do("wait 2.5");

				Assert.Equal(1f, Play.Find<Image>("ProgressBar/Fill").fillAmount);
				Assert.Single(UnityEngine.Object.FindObjectsOfType<GameOverController>());
			}
		}

		[Fact]
		public void ShuffleBagsNeverRepeatWithinARoundNorAcrossItsEdge()
		{
			using (var play = StartLevel())
			{
				play.Do("wait 0.1");
				var canvas = UnityEngine.Object.FindObjectOfType<Level6CanvasController>();
				// Calls the private draw methods through reflection, each with no arguments.
				Func<string, object> draw = name => typeof(Level6CanvasController).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(canvas, null);
				// The bag sizes are 8 poses, 11 buttons (3 "Other" plus 8 Ballet sprites) and 6
				// target positions. Twenty full rounds are drawn from each bag.
				foreach (var (method, size) in new[] { ("GetPoseIndex", 8), ("GetTapBtnName", 11), ("GetTargetPos", 6) })
				{
					object[] drawn = Enumerable.Range(0, size * 20).Select(i => draw(method)).ToArray();
					for (int round = 0; round < 20; round++)
					{
						Assert.Equal(size, drawn.Skip(round * size).Take(size).Distinct().Count());
					}
					// No value may follow itself, including where one round ends and the next
					// begins. object.Equals compares the boxed values rather than references.
					for (int i = 1; i < drawn.Length; i++)
					{
						Assert.False(Equals(drawn[i - 1], drawn[i]));
					}
				}
			}
		}
	}
}
