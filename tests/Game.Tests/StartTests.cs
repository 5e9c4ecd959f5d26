// The start: the opening, the map, its level buttons and the rate-us popup, run as a player would.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void OpeningDressesTheDancersAndLeadsToTheMapWithTheChosenOne()
		{
			using (var play = new Play())
			{
				// Only Ballet's top 0 and hair 1/0 get files, so Hiphop's top stays hidden.
				play.Png("Model/Ballet/Dressup/top/0.png", "Model/Ballet/Makeup/hair/1/0.png");
				play.Start("SceneOpening");
				play.Do("wait 3");

				Assert.True(Play.Find<MeshRenderer>("Ballet/Armature/top").enabled);
				// A loaded texture is named by its StreamingAssets path, which tells which file
				// was used.
				Assert.Equal("Model/Ballet/Dressup/top/0.png", Play.Find<MeshRenderer>("Ballet/Armature/top").material.mainTexture.name);
				Assert.True(Play.Find<MeshRenderer>("Ballet/Armature/hair").enabled);
				Assert.False(Play.Find<MeshRenderer>("Hiphop/Armature/top").enabled);
				Assert.NotNull(Play.Find("MC"));
				Assert.Equal(Vector3.one, Play.Find("TipHiphop").transform.localScale);
				Assert.NotNull(Play.Find("BtnBallet"));

				play.Do("click BtnHiphop");
				Assert.Equal(GameManager.RoleType.Hiphop, GameManager.Instance.Role);
				// Picking Hiphop sets the role and moves SelectArea to x 1.5.
				Assert.Equal(1.5f, Play.Find("SelectArea").transform.localPosition.x);
				Assert.NotNull(Play.Find("BtnNext"));

				// BtnNext leads to SceneMap with the first-visit voice, no Loading object is left
				// after 3 seconds, and Hiphop stands at (-1.39, -3.9).
				string output = play.Do("click BtnNext", "wait 3");
				Assert.Contains("[scene] SceneMap", output);
				Assert.Contains("[audio] vo_first_to_map", output);
				Assert.Null(Object.FindObjectOfType<Loading>());
				Assert.Equal(new Vector3(-1.39f, -3.9f, 0f), Play.Find("Hiphop").transform.localPosition);
			}
		}

		[Fact]
		public void OpeningGoesOnWhenADancerHasNoPartForAClothType()
		{
			using (var play = new Play())
			{
				play.Start("SceneOpening");
				GameObject ballet = Resources.Load<GameObject>("ModelFull/Ballet");
				// Removing Ballet's bracelet part from the prefab before the first frame checks
				// that the opening still finishes without it.
				Object.DestroyImmediate(ballet.GetComponents<ModelCloth>().Single(c => c._clothType == ModelHandler.CLOTH_TYPE.BRACELET));
				play.Do("wait 3");

				Assert.NotNull(Play.Find("Hiphop"));
				Assert.Equal(Vector3.one, Play.Find("TipHiphop").transform.localScale);
			}
		}

		[Fact]
		public void MapShowsTheSavedDancerWithHerLevelButtonsAndSwitches()
		{
			using (var play = new Play())
			{
				play.Start("SceneMap");
				// Set before the wait, these values are what the map reads as it loads.
				GameManager.Instance.Role = GameManager.RoleType.Hiphop;
				GameManager.Instance.RolePassedLevelIndex = 2;
				string output = play.Do("wait 3");

				Assert.Equal(new Vector3(-1.39f, -3.9f, 0f), Play.Find("Hiphop").transform.localPosition);
				// The dancer not shown is parked at (2000, 2000), and only the shown dancer's
				// button set exists.
				Assert.Equal(new Vector3(2000f, 2000f, 0f), Play.Find("Ballet").transform.localPosition);
				Assert.Null(Play.Find("BalletBtn"));
				Image[] buttons = new[] { "Makeup", "Dressup", "StageDesign", "SkillPractice" }.Select(n => Play.Find<Image>("HiphopBtn/" + n + "/Btn")).ToArray();
				// With passed level 2, buttons 0 to 2 take raycasts and SkillPractice does not;
				// StageDesign is white and the dimmed button has red 0.31.
				Assert.Equal(new[] { true, true, true, false }, buttons.Select(b => b.raycastTarget));
				Assert.Equal(Color.white, buttons[2].color);
				Assert.Equal(0.31f, buttons[3].color.r, 3);
				Assert.Contains("[particle] EntryParticle", output);
				Assert.DoesNotContain("vo_first_to_map", output);
				// Reaching the map directly gives no first-visit voice, and the first visit
				// reports ad=False.
				Assert.Contains("EnterModule tabtablestyle_map ad=False", output);

				// BtnSwitch changes to Ballet, places her at (-1.9, -4.26) and moves the knob to x
				// -49.
				play.Do("click BtnSwitch", "wait 1");
				Assert.Equal(GameManager.RoleType.Ballet, GameManager.Instance.Role);
				Assert.Equal(new Vector3(-1.9f, -4.26f, 0f), Play.Find("Ballet").transform.localPosition);
				Assert.NotNull(Play.Find("BalletBtn"));
				Assert.Null(Play.Find("HiphopBtn"));
				Assert.Equal(-49f, Play.Find("SwitchKnob").GetComponent<RectTransform>().anchoredPosition.x);
			}
		}

		[Fact]
		public void MapGreetsFromLevelSixShowsTheAdCounterAfterTheFirstVisitAndOpensRateUsWhenFlagged()
		{
			using (var play = new Play())
			{
				play.Start("SceneMap");
				// Coming from LEVEL_6 picks the level-six greeting, a visit that is not the first
				// reports ad=True, and showing rate-us clears its flag.
				GameManager.Instance.LastSceneType = LockManager.SCENE_TYPE.LEVEL_6;
				GameManager.Instance._firstInMap = false;
				GameManager.Instance._showRateUsOnMap = true;
				string output = play.Do("wait 3");

				Assert.Contains("[audio] vo_level6_to_map", output);
				Assert.Contains("EnterModule tabtablestyle_map ad=True", output);
				Assert.NotNull(Object.FindObjectOfType<RateUsController>());
				Assert.False(GameManager.Instance._showRateUsOnMap);
			}
		}

		[Fact]
		public void OwnedFullUnlockSkipsTheAdCounterAndTheBanner()
		{
			using (var play = new Play())
			{
				play.Start("SceneMap");
				GameManager.Instance._firstInMap = false;
				// Owning the full unlock gives ad=False and no banner even on a later visit.
				PluginManager.Instance.SetPurchased(GameManager.Instance.KEY_FULL, true);
				string output = play.Do("wait 1");
				Assert.Contains("EnterModule tabtablestyle_map ad=False", output);
				Assert.DoesNotContain("ShowBanner", output);
			}
		}

		[Fact]
		public void EachLitActivityButtonLoadsItsSceneAndADimmedOneRefuses()
		{
			// A fresh Play for each index starts from an empty save.
			string[] buttons = { "Makeup", "Dressup", "StageDesign", "SkillPractice", "Doctor", "Gym" };
			for (int i = 0; i < buttons.Length; i++)
			{
				using (var play = new Play())
				{
					play.Start("SceneMap");
					GameManager.Instance.RolePassedLevelIndex = i;
					// For i = 2, Makeup to StageDesign are lit, so clicking SkillPractice is
					// refused while StageDesign loads SceneLevel3; the last index has no next
					// button to try.
					string refused = i + 1 < buttons.Length ? play.Do("wait 3", "click " + buttons[i + 1] + "/Btn") : play.Do("wait 3");
					Assert.True(i + 1 == buttons.Length || refused.Contains("is not a raycast target"), refused);

					string output = play.Do("click " + buttons[i] + "/Btn", "wait 1");
					Assert.Contains("[scene] SceneLevel" + (i + 1), output);
				}
			}
		}

		[Fact]
		public void RateUsPopupExplainsRatesAndCloses()
		{
			using (var play = new Play())
			{
				play.Start("SceneMap");
				GameManager.Instance._showRateUsOnMap = true;
				// BtnWhy swaps Frame1 for Frame2 and removes itself, BtnRate sends RateUs to the
				// plugin, and BtnNotNow closes the popup.
				play.Do("wait 3", "click BtnWhy");

				Assert.Null(Play.Find("Frame1"));
				Assert.NotNull(Play.Find("Frame2"));
				Assert.Null(Play.Find("BtnWhy"));
				Assert.Contains("[plugin] RateUs", play.Do("click BtnRate"));

				play.Do("click BtnNotNow");
				Assert.Null(Object.FindObjectOfType<RateUsController>());
			}
		}

		[Fact]
		public void DressingShowsAFoundTextureHidesAMissingOneAndFreesTheOneItReplaces()
		{
			using (var play = new Play())
			{
				play.Png("Model/Ballet/Dressup/top/1.png", "Model/Ballet/Dressup/top/2.png");
				play.Start("SceneMap");
				play.Do("wait 3");
				var ballet = Play.Find<ModelHandler>("Ballet");
				MeshRenderer top = Play.Find<MeshRenderer>("Ballet/Armature/top");
				// No top/0.png exists, so the top mesh starts hidden.
				Assert.False(top.enabled);

				int called = -1;
				// The callback receives the index asked for once that top has been applied.
				ballet.UpdateCloth(ModelHandler.CLOTH_TYPE.TOP, 1, index => called = index);
				play.Do("wait 0.1");
				Assert.Equal(1, called);
				Assert.True(top.enabled);
				Texture first = top.material.mainTexture;
				Assert.Equal("Model/Ballet/Dressup/top/1.png", first.name);

				ballet.UpdateCloth(ModelHandler.CLOTH_TYPE.TOP, 2);
				play.Do("wait 0.1");
				Assert.Equal("Model/Ballet/Dressup/top/2.png", top.material.mainTexture.name);
				// Unity's == reports a destroyed texture as null, so the replaced top 1 was freed.
				Assert.True(first == null);

				// Top 3 has no file, but the callback still gets 3 and the mesh is hidden.
				ballet.UpdateCloth(ModelHandler.CLOTH_TYPE.TOP, 3, index => called = index);
				play.Do("wait 0.1");
				Assert.Equal(3, called);
				Assert.False(top.enabled);
			}
		}

		[Fact]
		public void HairNumberGivesTypeAndColourWithTheHiphopOverrides()
		{
			using (var play = new Play())
			{
				play.Png("Model/Ballet/Makeup/hair/3/5.png", "Model/Hiphop/Makeup/hair/4/0.png", "Model/Hiphop/Makeup/hair_d/4/7.png",
					"Model/Hiphop/Makeup/hair_l/4/7.png", "Model/Hiphop/Makeup/hair_d/3/0.png");
				play.Start("SceneMap");
				play.Do("wait 3");

				// Hair 305 reads as type 3, colour 5, loading Ballet hair/3/5; for Hiphop 407,
				// hair loads colour 0 while hair_d and hair_l load colour 7.
				Play.Find<ModelHandler>("Ballet").InitMakeup(305, 0, 0, 0, 0, 0);
				Play.Find<ModelHandler>("Hiphop").InitMakeup(407, 0, 0, 0, 0, 0);
				play.Do("wait 0.1");
				Assert.True(Play.Find<MeshRenderer>("Ballet/Armature/hair").enabled);
				Assert.True(Play.Find<MeshRenderer>("Hiphop/Armature/hair").enabled);
				Assert.True(Play.Find<MeshRenderer>("Hiphop/Armature/hair_d").enabled);
				Assert.True(Play.Find<MeshRenderer>("Hiphop/Armature/hair_l").enabled);

				// With 307, Hiphop's hair_d loads colour 0 from type 3, and hair stays hidden
				// because no Hiphop hair/3 file was written.
				Play.Find<ModelHandler>("Hiphop").InitMakeup(307, 0, 0, 0, 0, 0);
				play.Do("wait 0.1");
				Assert.Equal("Model/Hiphop/Makeup/hair_d/3/0.png", Play.Find<MeshRenderer>("Hiphop/Armature/hair_d").material.mainTexture.name);
				Assert.False(Play.Find<MeshRenderer>("Hiphop/Armature/hair").enabled);
			}
		}
	}
}
