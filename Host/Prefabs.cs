// Builds and registers the prefabs the scripts load with Resources.Load, as the editor's asset
// folder would hold them. Animation and audio clips are blank placeholders.
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Register builds inactive roots and adds each under the path the scripts load it by. Level 5
	/// and level 6 prefabs are added last.
	/// </summary>
	static class Prefabs
	{
		/// <summary>
		/// Each makeup slot becomes one attachment child of a model's armature.
		/// </summary>
		static readonly string[] BalletMakeup = { "hair", "eyeshadow", "yanpi_z", "yanpi_y", "eyebrow_1", "eyebrow_2", "eyelash", "blush", "lip" };
		static readonly string[] HiphopMakeup = { "hair", "hair_d", "hair_l", "hair_r", "eyeshadow_01", "1_yanpi_l_01", "1_yanpi_r_01",
			"2_yanpi_l_01", "2_yanpi_r_01", "brow_l", "brow_r", "eyelash", "blusher_01", "mouth_1_01", "mouth_2_01" };
		/// <summary>
		/// Each cloth type with its slot names. Shoes use two slots, left and right.
		/// </summary>
		static readonly (ModelHandler.CLOTH_TYPE type, string[] slots)[] Cloth =
		{
			(ModelHandler.CLOTH_TYPE.TOP, new[] { "top" }),
			(ModelHandler.CLOTH_TYPE.BOTTOM, new[] { "bottom" }),
			(ModelHandler.CLOTH_TYPE.HEADWEAR, new[] { "headwear" }),
			(ModelHandler.CLOTH_TYPE.SHOE, new[] { "shoe_l", "shoe_r" }),
			(ModelHandler.CLOTH_TYPE.BRACELET, new[] { "bracelet" }),
		};

		public static void Register()
		{
			// One controller is shared by all three models.
			RuntimeAnimatorController controller = AnimatorController();
			// MC gets no makeup and no cloth, so its armature has no attachments.
			Resources.Add("ModelFull/MC", Model<BaseModelHandler>("MC", controller, new string[0], false).gameObject);
			ModelHandler ballet = Model<ModelHandler>("Ballet", controller, BalletMakeup, true);
			ballet._roleType = GameManager.RoleType.Ballet;
			Resources.Add("ModelFull/Ballet", ballet.gameObject);
			ModelHandler hiphop = Model<ModelHandler>("Hiphop", controller, HiphopMakeup, true);
			hiphop._roleType = GameManager.RoleType.Hiphop;
			Resources.Add("ModelFull/Hiphop", hiphop.gameObject);

			GameObject loading = Build.Root("LoadingCustom", true);
			loading.AddComponent<Canvas>();
			loading.AddComponent<Loading>();
			Resources.Add("LoadingCustom", loading);

			GameObject netLoading = Build.Root("NetLoading", true);
			netLoading.AddComponent<Canvas>();
			netLoading.AddComponent<NetLoading>();
			Resources.Add("NetLoading", netLoading);

			RateUsController rateUs = Build.Popup<RateUsController>("RateUsCanvas");
			Transform popup = rateUs._popup.transform;
			rateUs._frame1 = Build.Image("Frame1", popup).gameObject;
			rateUs._frame2 = Build.Image("Frame2", popup, default(Vector2), false).gameObject;
			rateUs._btnWhy = Build.Button("BtnWhy", popup, rateUs.OnClickWhy, new Vector2(-100, -150)).gameObject;
			Build.Button("BtnRate", popup, rateUs.OnClickRateUs, new Vector2(100, -150));
			// The Not Now button starts inactive, at the same spot as BtnWhy.
			rateUs._btnNotNow = Build.Button("BtnNotNow", popup, rateUs.Close, new Vector2(-100, -150), false).gameObject;
			Resources.Add("RateUsCanvas", rateUs.gameObject);

			TipToMapController tipToMap = Build.Popup<TipToMapController>("TipToMapCanvas");
			Build.Button("BtnYes", tipToMap._popup.transform, tipToMap.OnClickYes, new Vector2(0, -150));
			Resources.Add("TipToMapCanvas", tipToMap.gameObject);

			Level5Scene.RegisterPrefabs();
			Level6Scene.RegisterPrefabs();
		}

		static RuntimeAnimatorController AnimatorController()
		{
			// Fifteen named clips plus am1 to am8 and hiphop_1 to hiphop_8, 31 clips in all.
			var names = new[] { "huxi", "hiphop_huxi", "story", "fall", "winner", "loser", "hiphop_lv4_shibai", "hiphop_lv6_huanhu",
				"after_pk_1", "after_pk_2", "after_pk_6", "after_pk_7", "after_pk_three", "after_pk_two", "after_pk_one" }
				.Concat(Enumerable.Range(1, 8).SelectMany(i => new[] { "am" + i, "hiphop_" + i }));
			var controller = new RuntimeAnimatorController();
			controller.animationClips = names.Select(n =>
			{
				// Only after_pk_ names longer than ten characters last 0.8 s: "after_pk_1" is
				// exactly ten and lasts 2 s, while "after_pk_three" lasts 0.8 s. Only "huxi" and
				// "hiphop_huxi" loop.
				var clip = new AnimationClip { name = n, length = n.StartsWith("after_pk_") && n.Length > 10 ? 0.8f : 2f, isLooping = n.EndsWith("huxi") };
				// Each clip fires AnimationComplete at its end.
				clip.AddEvent(new AnimationEvent { time = clip.length, functionName = "AnimationComplete" });
				return clip;
			}).ToArray();
			return controller;
		}

		/// <summary>Handler on the root; armature, animator and event handler on its child; one attachment a slot.</summary>
		static T Model<T>(string name, RuntimeAnimatorController controller, string[] makeup, bool dressed) where T : BaseModelHandler
		{
			GameObject root = Build.Root(name);
			T handler = root.AddComponent<T>();
			GameObject armatureObj = Build.Obj("Armature", root.transform);
			handler._model = armatureObj.AddComponent<Bones2D.Armature>();
			handler._model.animator = armatureObj.AddComponent<Animator>();
			handler._model.animator.runtimeAnimatorController = controller;
			ModelEventHandler events = armatureObj.AddComponent<ModelEventHandler>();
			// A fresh event is created before the persistent listener is added to it.
			events._animtionCompleteCallback = new CallbackType.UnityEventV();
			UnityEventTools.AddPersistentListener(events._animtionCompleteCallback, handler.AnimationCompleteCallback);
			// Makeup slots come first, then cloth slots when the model is dressed. Ballet gets 9 +
			// 6 = 15 attachments and Hiphop 15 + 6 = 21.
			foreach (string slot in makeup.Concat(dressed ? Cloth.SelectMany(c => c.slots) : new string[0]))
			{
				GameObject attachment = Build.Obj(slot, armatureObj.transform);
				attachment.AddComponent<MeshRenderer>();
				// Any slot whose name contains "eye" or "brow" also gets a SpriteFrame, for
				// example eyeshadow_01 and brow_l.
				if (slot.Contains("eye") || slot.Contains("brow"))
				{
					attachment.AddComponent<Bones2D.SpriteFrame>();
				}
			}
			if (dressed)
			{
				// Adds one ModelCloth per cloth type, all on the root, so each dressed model has
				// five.
				foreach (var (type, slots) in Cloth)
				{
					ModelCloth cloth = root.AddComponent<ModelCloth>();
					cloth._clothType = type;
					cloth._arraySlotName = slots;
					cloth._formatImage = "Model/{0}/Dressup/{1}/{2}.png";
				}
			}
			return handler;
		}
	}
}
