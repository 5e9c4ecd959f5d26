// Helpers the scene builders use to make objects as the editor would: UI rects, images, buttons
// wired with persistent listeners, and placeholder audio clips (a name and a length, no sound).
using System;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	static class Build
	{
		/// <summary>A root made inactive, so that nothing wakes before the builder has set its fields.</summary>
		public static GameObject Root(string name, bool rect = false)
		{
			GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.SetActive(false);
			return go;
		}

		public static GameObject Obj(string name, Transform parent, Vector3 position = default(Vector3))
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent);
			go.transform.localPosition = position;
			return go;
		}

		public static RectTransform Rect(string name, Transform parent, Vector2 position = default(Vector2), bool active = true)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.SetActive(active);
			var rect = (RectTransform)go.transform;
			rect.SetParent(parent);
			rect.anchoredPosition = position;
			return rect;
		}

		public static Image Image(string name, Transform parent, Vector2 position = default(Vector2), bool active = true)
		{
			return Rect(name, parent, position, active).gameObject.AddComponent<Image>();
		}

		public static RectTransform Rt(this Component component)
		{
			return (RectTransform)component.transform;
		}

		public static KTButton Button(string name, Transform parent, UnityAction onClick, Vector2 position = default(Vector2), bool active = true)
		{
			KTButton button = Image(name, parent, position, active).gameObject.AddComponent<KTButton>();
			UnityEventTools.AddPersistentListener(button.OnClick, onClick);
			return button;
		}

		public static ResPreloadKit Kit(Component on, string url)
		{
			ResPreloadKit kit = on.gameObject.AddComponent<ResPreloadKit>();
			kit._asset = new ResManager.Asset(url, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets);
			return kit;
		}

		public static AudioClip Clip(string name, float seconds = 1f)
		{
			AudioClip clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
			return clip;
		}

		public static ParticleSystem Particle(string name, Transform parent)
		{
			return Rect(name, parent).gameObject.AddComponent<ParticleSystem>();
		}

		public static Camera Camera()
		{
			return new GameObject("Main Camera").AddComponent<Camera>();
		}

		/// <summary>A scene canvas with its blocker (off) and a Next button (hidden by Init).</summary>
		public static T Canvas<T>(GameObject root, UnityAction onNext) where T : GameUICanvas
		{
			root.AddComponent<Canvas>();
			T canvas = root.AddComponent<T>();
			canvas._blockView = Image("BlockView", root.transform, default(Vector2), false).gameObject;
			canvas._btnNext = onNext == null ? null : (RectTransform)Button("BtnNext", root.transform, onNext, new Vector2(400, -300)).transform;
			return canvas;
		}

		public static T Popup<T>(string name) where T : BasePopupScene
		{
			GameObject root = Root(name, true);
			root.AddComponent<Canvas>();
			T popup = root.AddComponent<T>();
			popup._popup = Image("Popup", root.transform).gameObject;
			return popup;
		}

		/// <summary>
		/// Wakes the scene's roots. Each canvas's blocker is drawn over its buttons, and its Next button over
		/// the blocker.
		/// </summary>
		public static void Activate(params Component[] roots)
		{
			foreach (GameUICanvas canvas in roots.Select(r => r.GetComponent<GameUICanvas>()).Where(c => c != null))
			{
				canvas._blockView.transform.SetAsLastSibling();
				if (canvas._btnNext != null)
				{
					canvas._btnNext.SetAsLastSibling();
				}
			}
			foreach (Component root in roots)
			{
				root.gameObject.SetActive(true);
			}
		}
	}
}
