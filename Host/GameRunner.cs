// The engine's part of a run: starts a scene, turns typed commands into frames, taps, drags and
// calls, and prints what the game does. Program reads the commands from standard input; tests use
// this class directly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public class GameRunner
	{
		/// <summary>
		/// Holds each tap button that Tap has pressed, so that later "tap" commands pick a
		/// different one. Nothing here clears it, and Start does not clear it either.
		/// </summary>
		readonly HashSet<DanceTapBtn> _tapped = new HashSet<DanceTapBtn>();

		/// <summary>
		/// EngineLoop.Out is static, so the last GameRunner constructed decides where every printed
		/// line goes.
		/// </summary>
		public GameRunner(TextWriter output)
		{
			EngineLoop.Out = output;
		}

		/// <summary>
		/// A fresh start, as a new process would have: no objects, no singletons. The scene loads on
		/// the first frame, so calls before the first wait can set saved progress up.
		/// </summary>
		public void Start(string sceneName)
		{
			EngineLoop.Reset();
			// Clears GameManager's private static _instance by reflection, so the new run does not
			// reuse the last run's manager. If the field is renamed, GetField returns null and
			// this line throws.
			typeof(GameManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// Sets DanceTapBtn's private static sound counter back to zero, for the same reason.
			typeof(DanceTapBtn).GetField("_successSoundCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			// Registration must come before the scene is built, because builders such as
			// Level6Scene.Build call Resources.Load on these prefabs.
			Prefabs.Register();
			// The handler is keyed by the loaded scene's name, so scenes the game itself loads
			// later are built too, not only the first one.
			SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);
			SceneManager.LoadScene(sceneName);
		}

		public void Execute(string line)
		{
			// A blank line prints nothing. Every other line, comments included, is echoed with ">
			// " before it runs.
			line = line.Trim();
			if (line.Length == 0)
			{
				return;
			}
			EngineLoop.Print("> " + line);
			if (line.StartsWith("#"))
			{
				return;
			}
			// Empty entries are dropped, so "wait  2" means "wait 2". A missing argument, as in a
			// bare "wait", makes words[1] throw IndexOutOfRangeException, and the catch below
			// prints it.
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (words[0])
				{
					case "wait":
						EngineLoop.Run(Number(words[1]));
						break;
					case "click":
						Click(words[1]);
						break;
					case "tap":
						Tap();
						break;
					case "drag":
						// The duration is optional. Without it, Drag runs zero frames between the
						// begin and end of the drag.
						Drag(words[1], words[2], words.Length > 3 ? Number(words[3]) : 0f);
						break;
					case "call":
						Call(words[1], words.Skip(2).ToArray());
						break;
					case "show":
						Show();
						break;
					default:
						EngineLoop.Print("unknown command: " + words[0]);
						break;
				}
			}
			catch (Exception e)
			{
				// Reflection wraps errors from invoked methods in TargetInvocationException, so
				// the inner exception is printed to show the game's own error. Printing instead of
				// rethrowing lets the run continue with the next command.
				EngineLoop.Print("[exception] " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
			}
		}

		static float Number(string text)
		{
			// Invariant culture makes "0.5" parse the same on any locale.
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>The first active T, in drawing order, on an object of that name, or of that end of its path such as Makeup/Btn.</summary>
		public static T Find<T>(string name) where T : Component
		{
			// A child matches by any tail of its path. For example, "Canvas/Bench/PoseBtn/1"
			// matches "1", "PoseBtn/1" and its full path. A root matches only by its own name.
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => PathOf(c.transform).EndsWith("/" + name) || PathOf(c.transform) == name);
		}

		static string PathOf(Transform t)
		{
			// Recurses up through the parents, so the path reads from the root down, joined with
			// slashes.
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		void Click(string name)
		{
			KTButton button = Find<KTButton>(name);
			if (button == null)
			{
				EngineLoop.Print("refused: no button " + name);
				return;
			}
			GameObject go = button.gameObject;
			Image image = go.GetComponent<Image>();
			// A button with no Image is still pressed. Only an existing Image with raycastTarget
			// off refuses the click.
			if (image != null && !image.raycastTarget)
			{
				EngineLoop.Print("refused: " + name + " is not a raycast target");
				return;
			}
			// A transform's index in this list is taken as its drawing order. The click is refused
			// when any canvas's active blocker comes later in the list than the button, which
			// means the blocker is drawn over it. This is why Build.Activate moves each blocker to
			// the last sibling.
			List<Transform> drawn = UnityEngine.Object.FindObjectsOfType<Transform>().ToList();
			if (UnityEngine.Object.FindObjectsOfType<GameUICanvas>().Any(c => c._blockView != null && c._blockView.activeInHierarchy
				&& drawn.IndexOf(c._blockView.transform) > drawn.IndexOf(go.transform)))
			{
				EngineLoop.Print("refused: the block view is up");
				return;
			}
			Press(go);
			// Runs 0.2 s so the click's effects happen before the next command is read.
			EngineLoop.Run(0.2f);
		}

		static void Press(GameObject go)
		{
			EngineLoop.StartPending();
			// All pointer-down handlers run before any pointer-up handler, each with a fresh
			// PointerEventData.
			foreach (IPointerDownHandler handler in go.GetComponents<IPointerDownHandler>())
			{
				handler.OnPointerDown(new PointerEventData());
			}
			foreach (IPointerUpHandler handler in go.GetComponents<IPointerUpHandler>())
			{
				handler.OnPointerUp(new PointerEventData());
			}
		}

		/// <summary>Taps the oldest level-6 tap button that shows on screen and was not tapped yet.</summary>
		void Tap()
		{
			// The button must have an enabled Image. One without an Image would make GetComponent
			// return null and throw here.
			DanceTapBtn button = UnityEngine.Object.FindObjectsOfType<DanceTapBtn>()
				.FirstOrDefault(b => !_tapped.Contains(b) && b.GetComponent<Image>().enabled);
			if (button == null)
			{
				EngineLoop.Print("refused: no tap button on screen");
				return;
			}
			// The button is recorded before it is pressed, so later taps skip it even if the press
			// throws.
			_tapped.Add(button);
			Press(button.gameObject);
			EngineLoop.Run(0.2f);
		}

		void Drag(string name, string targetName, float seconds)
		{
			UGUIDrag drag = Find<UGUIDrag>(name);
			Transform target = Find<Transform>(targetName);
			if (drag == null || target == null)
			{
				EngineLoop.Print("refused: no drag " + name + " or target " + targetName);
				return;
			}
			GameObject go = drag.gameObject;
			Collider2D collider = target.GetComponent<Collider2D>();
			// Contact is only simulated, and only with a target that has an enabled Collider2D.
			// Without one, the drag still begins, moves and ends, but sends no trigger messages.
			bool touches = collider != null && collider.enabled;
			EngineLoop.StartPending();
			drag.OnBeginDrag(new PointerEventData());
			// The target's local x and y are passed as the pointer position, and OnDrag is called
			// once.
			Vector3 to = target.localPosition;
			drag.OnDrag(new PointerEventData { position = new Vector2(to.x, to.y) });
			if (touches)
			{
				go.SendMessage("OnTriggerEnter2D", collider);
			}
			// Runs at 30 frames a second. For example, 1.5 s gives 45 ticks of 1/30 s each, with
			// OnTriggerStay2D after every tick.
			int frames = (int)Math.Round(seconds * 30f);
			for (int i = 0; i < frames; i++)
			{
				EngineLoop.Tick(1f / 30f);
				// The collider's bool conversion is false once it is destroyed, so stay messages
				// stop if a tick destroys the target.
				if (touches && collider)
				{
					go.SendMessage("OnTriggerStay2D", collider);
				}
			}
			drag.OnEndDrag(new PointerEventData());
			if (touches)
			{
				go.SendMessage("OnTriggerExit2D", collider);
			}
			EngineLoop.Run(0.2f);
		}

		void Call(string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			// Splits "Type.Method" at the last dot. With no dot, dot is -1 and Substring throws,
			// and Execute prints the error.
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			// Matches the short type name across all loaded assemblies, and the first match wins.
			Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == typeName);
			if (type == null)
			{
				EngineLoop.Print("refused: no type " + typeName);
				return;
			}
			// Takes the first public method of that name that fits the argument count: at least as
			// many parameters as arguments, and no more required parameters than arguments. For
			// example, M(int a, int b = 2) fits one or two arguments.
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length >= args.Length
					&& m.GetParameters().Count(p => !p.IsOptional) <= args.Length);
			if (method == null)
			{
				EngineLoop.Print("refused: no method " + target);
				return;
			}
			object instance = null;
			if (!method.IsStatic)
			{
				// Components are looked up in the scene. Other types go through a public static
				// Instance property. With no such property, ?. gives null and the call is refused.
				instance = typeof(Component).IsAssignableFrom(type)
					? UnityEngine.Object.FindObjectsOfType<Component>().FirstOrDefault(c => type.IsInstanceOfType(c))
					: type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
				if (instance == null)
				{
					EngineLoop.Print("refused: no active " + typeName);
					return;
				}
			}
			ParameterInfo[] parameters = method.GetParameters();
			// Parameters after the given arguments take their declared default values.
			object[] values = parameters.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			object result = method.Invoke(instance, values);
			if (method.ReturnType != typeof(void))
			{
				// Only non-void results are printed, and a null result prints as "= ".
				EngineLoop.Print("= " + result);
			}
		}

		static object Parse(string text, Type type)
		{
			if (type.IsEnum)
			{
				// Enum.Parse is case-sensitive, so "Ballet" works for GameManager.RoleType but
				// "ballet" throws.
				return Enum.Parse(type, text);
			}
			if (type == typeof(Vector2) || type == typeof(Vector3))
			{
				// Commands split on spaces, so vectors are written without them. "1,2" gives (1,
				// 2, 0), and z is dropped for a Vector2. Fewer than two numbers throws.
				float[] v = text.Split(',').Select(Number).ToArray();
				Vector3 vector = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
				return type == typeof(Vector2) ? (object)(Vector2)vector : vector;
			}
			if (type == typeof(GameObject))
			{
				// Names and path tails work as in Find. When nothing matches, null is passed on to
				// the method.
				return Find<Transform>(text)?.gameObject;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				Transform found = Find<Transform>(text);
				return found == null ? null : found.GetComponent(type);
			}
			// Any other type goes through Convert.ChangeType, which handles strings, numbers and
			// "true" or "false".
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>Prints each active object of the scene, indented, with what a player would see of it.</summary>
		public void Show()
		{
			EngineLoop.Print("scene " + SceneManager.GetActiveScene().name);
			// Only parentless transforms start a tree. AudioManager and ResManager are left out of
			// the listing.
			foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			{
				if (root.name != "AudioManager" && root.name != "ResManager")
				{
					ShowObject(root, 1);
				}
			}
		}

		static void ShowObject(Transform t, int depth)
		{
			// An inactive object is skipped together with its whole subtree.
			if (!t.gameObject.activeSelf)
			{
				return;
			}
			// Two spaces per level, so the roots at depth 1 are indented by two.
			var line = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
			Vector3 p = t.localPosition;
			if (p != Vector3.zero)
			{
				// Position is omitted at the origin. Otherwise x and y print with up to two
				// decimals, so (0, -654, 0) prints " pos=(0, -654)". Scale prints only its x.
				line.Append(F(" pos=({0:0.##}, {1:0.##})", p.x, p.y));
			}
			if (t.localScale != Vector3.one)
			{
				line.Append(F(" scale={0:0.##}", t.localScale.x));
			}
			foreach (Component c in t.GetComponents<Component>())
			{
				line.Append(Describe(c));
			}
			EngineLoop.Print(line.ToString());
			foreach (Transform child in t)
			{
				ShowObject(child, depth + 1);
			}
		}

		static string Describe(Component c)
		{
			// Each component adds one fragment, in component order. An Image adds only what
			// differs from a plain one: hidden, sprite, non-white colour, fill below 1,
			// no-raycast. Unlisted component types add nothing.
			switch (c)
			{
				case Text text:
					return " text=\"" + text.text + "\"";
				case Image image:
					return (image.enabled ? "" : " hidden") + (image.sprite == null ? "" : " sprite=" + image.sprite.name)
						+ (image.color.r == 1f && image.color.g == 1f && image.color.b == 1f && image.color.a == 1f ? "" : " color=" + image.color)
						+ (image.fillAmount < 1f ? F(" fill={0:0.##}", image.fillAmount) : "") + (image.raycastTarget ? "" : " no-raycast");
				case SpriteRenderer sprite:
					return (sprite.enabled ? "" : " off") + (sprite.sprite == null ? "" : " sprite=" + sprite.sprite.name);
				case MeshRenderer mesh:
					return mesh.enabled ? (mesh.material.mainTexture == null ? "" : " tex=" + mesh.material.mainTexture.name) : " off";
				case Animator animator:
					return animator.CurrentClipName == null ? "" : " anim=" + animator.CurrentClipName;
				case ParticleSystem particle:
					return particle.isPlaying ? " playing" : "";
				case Collider2D collider:
					return collider.enabled ? " collider" : "";
				default:
					return "";
			}
		}

		static string F(string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}
}
