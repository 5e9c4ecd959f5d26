// Builds SceneLevel5 on sceneLoaded: the injection, wound and x-ray tools as the editor holds them.
// The level's own script is not in this code, so each tool's events print a line instead. Also
// registers the bone popup prefab, Level5/Level5BoneCanvas.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Each tool is built from a handler, a dragged image whose CollisionTriggerTool reports to
	/// that handler, and one or more targets with BoxCollider2D. The handlers' runtime events print
	/// "[level5]" lines.
	/// </summary>
	static class Level5Scene
	{
		public static void RegisterPrefabs()
		{
			Level5BoneController bones = Host.Build.Popup<Level5BoneController>("Level5BoneCanvas");
			Transform popup = bones._popup.transform;
			bones._progress = Host.Build.Image("Progress", popup, new Vector2(0, 300));
			bones._progress.fillAmount = 0f;
			// The wholes and items are parallel arrays indexed by piece, with five of each.
			bones._arrayWhole = new SpriteRenderer[5];
			bones._arrayItem = new Image[5];
			for (int i = 0; i < 5; i++)
			{
				bones._arrayWhole[i] = Host.Build.Obj("Whole" + (i + 1), popup).AddComponent<SpriteRenderer>();
				bones._arrayWhole[i].enabled = false;
				// Slot and piece start at the same point, x = -240 + 120i: -240, -120, 0, 120,
				// 240.
				Vector2 start = new Vector2(-240 + 120 * i, 200);
				// The BoxCollider2D lets GameRunner.Drag send trigger messages when a piece is
				// dragged onto its slot.
				Host.Build.Rect("Slot" + (i + 1), popup, start).gameObject.AddComponent<BoxCollider2D>();
				Image piece = Host.Build.Image("Piece" + (i + 1), popup, start);
				// The piece's CollisionTriggerTool gets no handler. Dropping a piece reports
				// through onDragEnd instead.
				UGUIDrag drag = Tool(piece, null);
				// The listener stores its int argument, 1-based: Piece3 calls OnFillWhole(3).
				UnityEventTools.AddIntPersistentListener(drag.onDragEnd, bones.OnFillWhole, i + 1);
				bones._arrayItem[i] = piece;
			}
			bones._crackEffect = Host.Build.Clip("bone_crack", 0.5f);
			bones._putEffect = Host.Build.Clip("bone_put", 0.5f);
			bones._putInParticle = Host.Build.Particle("PutParticle", popup);
			bones._tip = Host.Build.Image("Tip", popup).Rt();
			Host.Build.Button("BtnClose", popup, bones.Close, new Vector2(350, 300));
			// Registered under the same path the scripts load it by.
			Resources.Add("Level5/Level5BoneCanvas", bones.gameObject);
		}

		/// <summary>A dragged item that carries a CollisionTriggerTool handing its contacts to handler.</summary>
		static UGUIDrag Tool(Image item, CollisionTriggerHandler handler)
		{
			UGUIDrag drag = item.gameObject.AddComponent<UGUIDrag>();
			// The drag moves the item's own rect.
			drag.dragTarget = item.Rt();
			item.gameObject.AddComponent<CollisionTriggerTool>()._handler = handler;
			return drag;
		}

		static GameObject Target(string name, Transform parent, Vector2 position)
		{
			GameObject target = Host.Build.Rect(name, parent, position).gameObject;
			target.AddComponent<BoxCollider2D>();
			return target;
		}

		static T Handler<T>(string name, Transform parent) where T : CollisionTriggerHandler
		{
			T handler = Host.Build.Rect(name, parent).gameObject.AddComponent<T>();
			// Each handler gets a particle child named with a "Particle" suffix and a clip named
			// with the lower-cased name, so "XRay" gets "xray_trigger".
			handler._particleAreaTrigger = Host.Build.Particle(name + "Particle", handler.transform).gameObject;
			handler._triggerSound = Host.Build.Clip(name.ToLower() + "_trigger", 0.5f);
			// These are runtime listeners added with AddListener, not persistent ones, so they
			// print at run time only.
			handler.OnAreaTriggerCallback.AddListener(Say(name + " on target"));
			handler.OnChangeActionCallback.AddListener(Say(name + " changes action"));
			return handler;
		}

		static Transform Tip(string name, Transform parent)
		{
			GameObject tip = Host.Build.Obj(name, parent);
			// The tip starts with its SpriteRenderer disabled, so Show prints it with " off".
			tip.AddComponent<SpriteRenderer>().enabled = false;
			return tip.transform;
		}

		static UnityAction Say(string what)
		{
			return () => EngineLoop.Print("[level5] " + what);
		}

		public static void Build()
		{
			Camera camera = Host.Build.Camera();
			GameObject root = Host.Build.Root("Canvas", true);
			root.AddComponent<Canvas>();

			ToolInject inject = Handler<ToolInject>("Injection", root.transform);
			inject._isActionImmediately = true;
			inject._tip = Tip("InjectTip", root.transform);
			// The injecter button sits at (2000, 2000) and calls OnClickInject. The liquid and the
			// handle, at y 86, are its children.
			inject._injecter = Host.Build.Button("Injecter", root.transform, inject.OnClickInject, new Vector2(2000, 2000)).Rt();
			inject._liquid = Host.Build.Image("Liquid", inject._injecter);
			inject._injectHandle = Host.Build.Rect("Handle", inject._injecter, new Vector2(0, 86));
			inject._tipFinger = Host.Build.Image("Finger", root.transform, default(Vector2), false).Rt();
			inject._triggerVO = Host.Build.Clip("inject_vo", 1f);
			inject.OnDone.AddListener(Say("injection done"));
			inject.OnNotDone.AddListener(Say("injection not done"));
			inject.OnInjectOne.AddListener(Say("injection one"));
			// Releasing the syringe calls OnRelaseTool through a persistent listener on onDragEnd.
			UnityEventTools.AddPersistentListener(Tool(Host.Build.Image("Syringe", root.transform, new Vector2(-400, -250)), inject).onDragEnd, inject.OnRelaseTool);
			Target("InjectTarget", root.transform, new Vector2(200, 100));

			ToolScar scar = Handler<ToolScar>("Wound", root.transform);
			scar._inAreaTime = 1f;
			scar._tip = Tip("WoundTip", root.transform);
			// Three wound targets. In GameRunner.Drag a longer hold gives more stay messages:
			// "drag Cotton Wound1 1" sends 30 of them.
			scar._arrayTarget = new[]
			{
				Target("Wound1", root.transform, new Vector2(-100, 0)),
				Target("Wound2", root.transform, new Vector2(0, 50)),
				Target("Wound3", root.transform, new Vector2(100, 0)),
			};
			scar._targetDoneParticle = Host.Build.Particle("WoundDoneParticle", root.transform).gameObject;
			scar._targetDoneSound = Host.Build.Clip("wound_done", 0.5f);
			scar._hurtVO = Host.Build.Clip("hurt_vo", 1f);
			scar.OnDone.AddListener(Say("wounds done"));
			// OnDoneOne carries the index of the treated wound, which is printed as given.
			scar.OnDoneOne.AddListener(index => EngineLoop.Print("[level5] wound " + index + " treated"));
			scar.OnPlayHurtAnim.AddListener(Say("hurt"));
			// The cotton gets no onDragEnd listener, unlike the syringe and the scanner.
			Tool(Host.Build.Image("Cotton", root.transform, new Vector2(-250, -250)), scar);

			ToolXRay xray = Handler<ToolXRay>("XRay", root.transform);
			xray._isActionImmediately = true;
			xray._tip = Tip("XRayTip", root.transform);
			xray._xray = Host.Build.Image("XRayImage", root.transform, new Vector2(2000, 2000)).Rt();
			xray._triggerVO = Host.Build.Clip("xray_vo", 1f);
			xray.OnDone.AddListener(Say("x-ray done"));
			xray.OnNotDone.AddListener(Say("x-ray not done"));
			Image scanner = Host.Build.Image("Scanner", root.transform, new Vector2(-100, -250));
			xray._dragTarget = scanner.Rt();
			UGUIDrag scannerDrag = Tool(scanner, xray);
			// Picking up the scanner calls SetToolPickup(true) through a runtime listener.
			scannerDrag.onDragStart.AddListener(() => xray.SetToolPickup(true));
			UnityEventTools.AddPersistentListener(scannerDrag.onDragEnd, xray.OnRelaseTool);
			Target("XRayTarget", root.transform, new Vector2(0, 200));

			// The root has no GameUICanvas, so Activate only wakes it and the camera.
			Host.Build.Activate(camera, root.transform);
		}
	}
}
