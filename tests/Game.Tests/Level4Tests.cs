// Level 4: practice, match and result, run as a player would.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class Level4Tests
	{
		/// <summary>
		/// Registers the backdrop, the floor and every clip the level may play: the chosen role's
		/// six tracks, named by the enum (for example "BgMusic/Ballet/3"), plus Ballet/4 and
		/// Hiphop/2. It then starts the scene and sets the GameManager state. Only after 0.04
		/// seconds does it write the start step onto the SceneLevel4Manager that FindObjectOfType
		/// returns.
		/// </summary>
		static Play StartLevel(GameManager.RoleType role, SceneLevel4Manager.START_STEP step, int matchTimes = 0, int backdrop = 1)
		{
			var play = new Play();
			play.Png("Level3/Backdrop/2.png", "Level3/Floor/1.png");
			for (int i = 1; i <= 6; i++)
			{
				play.Wav("BgMusic/" + role + "/" + i, 1f);
			}
			play.Wav("BgMusic/Ballet/4", 1f);
			play.Wav("BgMusic/Hiphop/2", 1f);
			play.Start("SceneLevel4");
			GameManager.Instance.Role = role;
			GameManager.Instance.RolePassedLevelIndex = 3;
			GameManager.Instance.Level4MatchTimes = matchTimes;
			GameManager.Instance.StageBackdropIndex = backdrop;
			play.Do("wait 0.04");
			Object.FindObjectOfType<SceneLevel4Manager>()._startStep = step;
			return play;
		}

		static string TappablePose()
		{
			// Single throws unless exactly one of the four PoseBtn images takes raycasts, so this
			// also checks that only one pose is open. It returns that button's name, "1" to "4".
			return Enumerable.Range(1, 4).Select(i => Play.Find<Image>("PoseBtn/" + i)).Single(image => image.raycastTarget).name;
		}

		[Fact]
		public void PracticePerformsEachCentredPoseThenStartsTheMatch()
		{
			using (var play = StartLevel(GameManager.RoleType.Ballet, SceneLevel4Manager.START_STEP.PRACTICE, 0, 2))
			{
				play.Do("wait 2");
				Assert.Equal("Level3/Backdrop/2.png", Play.Find<SpriteRenderer>("Stage/Backdrop").sprite.name);
				Assert.Equal("Level3/Floor/1.png", Play.Find<SpriteRenderer>("Stage/Floor").sprite.name);
				// During practice the bench sits at y -352. Once the match part begins it must be
				// at -654, as checked after practice and in StartStepSkipsPractice.
				Assert.Equal(-352f, Play.Find("Bench").GetComponent<RectTransform>().anchoredPosition.y);

				// Four rounds. Each taps the open pose and checks its animation clip, a progress
				// fill between 0.4 and 0.7 after 0.8 seconds, and a refused second tap. Two
				// seconds later another pose must be open, except after the fourth round.
				for (int i = 0; i < 4; i++)
				{
					string pose = TappablePose();
					string output = play.Do("click PoseBtn/" + pose, "wait 0.8");
					Assert.Contains("[anim] Ballet: am" + pose, output);
					Assert.InRange(Play.Find<Image>("PoseBtn/" + pose + "/Progress").fillAmount, 0.4f, 0.7f);
					Assert.Contains("refused: the block view is up", play.Do("click PoseBtn/" + pose));
					play.Do("wait 2");
					Assert.True(i == 3 || TappablePose() != pose);
				}
				string rest = play.Do("wait 4");
				Assert.Equal(-654f, Play.Find("Bench").GetComponent<RectTransform>().anchoredPosition.y);
				Assert.Contains("[audio] practice_vo_ballet", rest);
				Assert.Contains("[audio] cheer (loop)", rest);
				Assert.True(Play.Find<SpriteRenderer>("Audience").enabled);

				Assert.Contains("[audio] BgMusic/Ballet/1 (loop)", play.Do("wait 6"));
				Assert.Contains("[audio] BgMusic/Ballet/2 (loop)", play.Do("click BtnChangeMusic"));
			}
		}

		[Fact]
		public void MatchShowsBothTeamsWithTheirMusicAndChangesTheTrack()
		{
			using (var play = StartLevel(GameManager.RoleType.Ballet, SceneLevel4Manager.START_STEP.MATCH))
			{
				string crowd = play.Do("wait 3");
				Assert.True(Play.Find<SpriteRenderer>("Audience").enabled);
				// Three seconds into the match there are six ModelHandler objects. In root order,
				// the one at index 2 must stand at (-2.83, -2.34, 0) after four more seconds.
				Assert.Equal(6, Object.FindObjectsOfType<ModelHandler>().Length);

				string team = play.Do("wait 4");
				Assert.Contains("[audio] BgMusic/Ballet/1 (loop)", team);
				Assert.Equal(new Vector3(-2.83f, -2.34f, 0f), Object.FindObjectsOfType<ModelHandler>()[2].transform.localPosition);
				Assert.Matches(@"\[anim\] Ballet: am\d", team);
				Assert.Contains("[audio] BgMusic/Ballet/2 (loop)", play.Do("click BtnChangeMusic"));

				// After 10.5 more seconds the change-music button is gone and the tip reads
				// Searching. Within the next 12 seconds the other team plays Hiphop/2 with a
				// hiphop_ clip.
				string search = play.Do("wait 10.5");
				Assert.Null(Play.Find("BtnChangeMusic"));
				Assert.StartsWith("Searching", Play.Find<Text>("SearchTip/Tip").text);
				string other = search + play.Do("wait 12");
				Assert.Contains("[audio] BgMusic/Hiphop/2 (loop)", other);
				Assert.Matches(@"\[anim\] Hiphop: hiphop_\d", other);
			}
		}

		[Fact]
		public void ResultCountsTheScoresAndNextRaisesTheLevelAndReturnsToTheMap()
		{
			using (var play = StartLevel(GameManager.RoleType.Ballet, SceneLevel4Manager.START_STEP.RESULT))
			{
				string output = play.Do("wait 25");
				Assert.NotNull(Play.Find("MC"));
				int left = int.Parse(Play.Find<Text>("Left/Frame/Text").text);
				int right = int.Parse(Play.Find<Text>("Right/Frame/Text").text);
				Assert.InRange(left, 6000, 8000);
				Assert.InRange(right, 8000, 10000);
				// The number of lit bars follows the thousands of the right score: 8500 lights
				// bars 1 to 8 of the 10.
				Assert.Equal(right / 1000, Enumerable.Range(1, 10).Count(i => Play.Find<Image>("Right/Bar/Bar" + i).enabled));
				Assert.True(Play.Find<Image>("Rate1").enabled);
				foreach (string line in new[] { "mc_vo_match_done", "mc_vo_show_score", "mc_vo_3", "mc_vo_2", "mc_vo_1", "mc_vo_you_lose" })
				{
					Assert.Contains("[audio] " + line, output);
				}
				Assert.Contains("[anim] Ballet: loser", output);
				Assert.Contains("[anim] Hiphop: hiphop_lv6_huanhu", output);
				// The result counts one match, so the count goes from the 0 set in StartLevel to
				// 1.
				Assert.Equal(1, GameManager.Instance.Level4MatchTimes);

				output = play.Do("click BtnNext", "wait 1");
				// Next raises the passed level from 3, as set in StartLevel, to 4.
				Assert.Equal(4, GameManager.Instance.RolePassedLevelIndex);
				Assert.Contains("[scene] SceneMap", output);
			}
		}

		[Fact]
		public void StartStepSkipsPractice()
		{
			foreach (var step in new[] { SceneLevel4Manager.START_STEP.MATCH, SceneLevel4Manager.START_STEP.RESULT })
			{
				using (var play = StartLevel(GameManager.RoleType.Hiphop, step))
				{
					string output = play.Do("wait 2");
					Assert.Equal(-654f, Play.Find("Bench").GetComponent<RectTransform>().anchoredPosition.y);
					Assert.Contains(step == SceneLevel4Manager.START_STEP.MATCH ? "[audio] cheer (loop)" : "[anim] MC: huxi", output);
				}
			}
		}

		[Fact]
		public void LockedLevelOffersTheWayBackToTheMap()
		{
			using (var play = new Play())
			{
				play.Start("SceneLevel4");
				// With a passed level of 2, level 4 stays locked: no dancers are built and the tip
				// back to the map sits under Canvas.
				GameManager.Instance.RolePassedLevelIndex = 2;
				play.Do("wait 2");
				Assert.Equal("Canvas", Object.FindObjectOfType<TipToMapController>().transform.parent.name);
				Assert.Empty(Object.FindObjectsOfType<ModelHandler>());

				Assert.Contains("[scene] SceneMap", play.Do("click BtnYes", "wait 1"));
			}
		}

		[Fact]
		public void FirstMatchIsLostAndSecondWonByEitherDancer()
		{
			foreach (var role in new[] { GameManager.RoleType.Ballet, GameManager.RoleType.Hiphop })
			{
				for (int times = 0; times < 2; times++)
				{
					using (var play = StartLevel(role, SceneLevel4Manager.START_STEP.RESULT, times))
					{
						// With no earlier match the player loses; with one earlier match the
						// player wins, whichever role is chosen.
						Assert.Contains(times == 0 ? "mc_vo_you_lose" : "mc_vo_you_win", play.Do("wait 25"));
						Assert.NotNull(Play.Find("Title/You"));
					}
				}
			}
		}

		[Fact]
		public void ChangeMusicWrapsAfterTheSixthTrack()
		{
			using (var play = StartLevel(GameManager.RoleType.Ballet, SceneLevel4Manager.START_STEP.MATCH))
			{
				// The index is set before the seven-second wait, by which point the team music has
				// started in the other match test.
				GameManager.Instance.StageMusicIndex = 5;
				play.Do("wait 7");
				string output = play.Do("click BtnChangeMusic", "click BtnChangeMusic", "click BtnChangeMusic");
				// The expected text runs across the echoed click lines, so the three clicks must
				// play tracks 6, 1 and 2 in that order. Removing carriage returns lets the match
				// hold whatever the line endings.
				Assert.Contains("BgMusic/Ballet/6 (loop)\n> click BtnChangeMusic\n[audio] BgMusic/Ballet/1 (loop)\n> click BtnChangeMusic\n[audio] BgMusic/Ballet/2", output.Replace("\r", ""));
			}
		}
	}
}
