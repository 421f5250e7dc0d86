// Stand-in for the game engine's immediate-mode GUI, input, screen and quality settings
// (namespace UnityEngine). Nothing is rendered: the Repaint pass is recorded as text lines that
// the player's `screen` command prints; see README.md.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown, MouseUp, KeyDown, Repaint, Used }
	public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
	public enum KeyCode
	{
		/// <summary>
		/// Only these keys exist, numbered by their order here rather than by the engine's key
		/// codes.
		/// </summary>
		Return, Escape, RightArrow, LeftArrow, KeypadMinus, KeypadPlus, RightShift, LeftShift, RightControl
	}

	public class Event
	{
		public static Event current = new Event { type = EventType.Repaint };
		public EventType type;
		public KeyCode keyCode;
		public Vector2 mousePosition;
		public void Use() => type = EventType.Used;
	}

	public class GUIStyleState { public Color textColor = Color.black; }

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		/// <summary>A fixed width of 8 pixels a character, 20 high.</summary>
		public Vector2 CalcSize(GUIContent content) => new Vector2(8 * (content.text ?? string.Empty).Length, 20);
		public static implicit operator GUIStyle(string styleName) => GUI.skin.GetStyle(styleName);
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUIStyle GetStyle(string styleName) => styleName == "label" ? label : styleName == "button" ? button : styleName == "box" ? box
			: customStyles.FirstOrDefault(s => s.name == styleName) ?? new GUIStyle { name = styleName };
	}

	public static class GUIUtility
	{
		/// <summary>Kept for the callers; nothing is drawn, so nothing turns.</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivot) { }
	}

	public static class GUI
	{
		static readonly GUISkin defaultSkin = new GUISkin { name = "Default", customStyles = new[] { new GUIStyle { name = "Invisible" }, new GUIStyle { name = "ButtonHovered" } } };
		static GUISkin chosen;
		static MonoBehaviour owner;
		static int controlId;
		static (MonoBehaviour, int) focus;
		internal static string typed;

		public static GUISkin skin { get => chosen ? chosen : defaultSkin; set => chosen = value; }
		public static Color color = Color.white;
		public static Color contentColor = Color.white;
		public static int depth;

		/// <summary>Each behaviour's OnGUI starts with the default skin and colours.</summary>
		internal static void Begin(MonoBehaviour behaviour)
		{
			owner = behaviour;
			controlId = 0;
			chosen = null;
			color = contentColor = Color.white;
		}

		static void Draw(string kind, Rect r, string text)
		{
			if (Event.current.type == EventType.Repaint)
				Player.screen.Add(kind + " " + r + " " + text + (color.a < 0.995f ? " alpha=" + color.a.ToString("0.00") : string.Empty));
		}

		static bool Press(string kind, Rect r, string text)
		{
			Draw(kind, r, text);
			if (Event.current.type != EventType.MouseUp || !r.Contains(Event.current.mousePosition)) return false;
			Event.current.Use();
			return true;
		}

		static string Field(string kind, Rect r, string text, char? mask)
		{
			var id = (owner, ++controlId);
			if (Event.current.type == EventType.MouseDown && r.Contains(Event.current.mousePosition))
			{
				focus = id;
				Event.current.Use();
			}
			if (typed != null && ReferenceEquals(focus.Item1, owner) && focus.Item2 == id.Item2)
			{
				text += typed;
				typed = null;
			}
			Draw(kind, r, mask.HasValue ? new string(mask.Value, text.Length) : text);
			return text;
		}

		public static void Label(Rect r, string text) => Draw("Label", r, text);
		/// <summary>
		/// The style is ignored and the text is recorded like a plain label, whereas the engine
		/// draws it with that style's font, colour and alignment.
		/// </summary>
		public static void Label(Rect r, string text, GUIStyle style) => Draw("Label", r, text);
		public static void Box(Rect r, string text) => Draw("Box", r, text);
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode = ScaleMode.StretchToFill) => Draw("Texture", r, image ? image.name : string.Empty);
		public static bool Button(Rect r, string text) => Press("Button", r, text);
		public static bool Button(Rect r, Texture image) => Press("Button", r, image ? image.name : string.Empty);
		public static bool Button(Rect r, string text, GUIStyle style) => Press(style == skin.button ? "Button" : "Button:" + style.name, r, text);
		public static string TextField(Rect r, string text) => Field("TextField", r, text, null);
		public static string PasswordField(Rect r, string text, char mask) => Field("PasswordField", r, text, mask);
	}

	public static class Input
	{
		internal static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>Screen pixels, top-left origin, as the player's commands give them.</summary>
		internal static Vector2 mouse;

		public static Vector3 mousePosition => new Vector3(mouse.x, Screen.height - mouse.y, 0);
		public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
		public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
		public static bool GetKeyUp(KeyCode key) => up.Contains(key.ToString());
		public static bool GetButton(string name) => held.Contains(name);
		public static bool GetButtonDown(string name) => down.Contains(name);
		public static bool GetButtonUp(string name) => up.Contains(name);
		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
		/// <summary>
		/// Returns the same stored value as GetAxis; the engine smooths GetAxis over frames and
		/// leaves GetAxisRaw unsmoothed.
		/// </summary>
		public static float GetAxisRaw(string name) => GetAxis(name);
	}

	public struct Resolution { public int width, height; }

	public static class Screen
	{
		public static int width { get; private set; } = 800;
		public static int height { get; private set; } = 600;
		public static bool fullScreen;
		public static bool showCursor = true;
		/// <summary>
		/// A fixed list of three sizes, whereas the engine reports the modes the display supports.
		/// </summary>
		public static Resolution[] resolutions => new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount, antiAliasing, pixelLightCount, masterTextureLimit, shadowCascades, particleRaycastBudget, qualityLevel;
		public static float shadowDistance;
		public static AnisotropicFiltering anisotropicFiltering;
		/// <summary>
		/// Only stores the index; the engine also applies that level's settings, while here
		/// vSyncCount, antiAliasing and the other fields keep their values.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => qualityLevel = index;
	}
}
