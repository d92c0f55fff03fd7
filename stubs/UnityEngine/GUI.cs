// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI that draws nothing and records the screen's labels and buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScreenItem
	{
		public string text;
		public bool isButton;
		public Rect screenRect;

		public override string ToString() { return isButton ? "[" + text + "]" : text; }
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		internal static string pendingClick;
		static string click;
		static List<ScreenItem> items = new List<ScreenItem>();

		internal static void BeginFrame()
		{
			items = new List<ScreenItem>();
			// A GUIText is drawn under the OnGUI items, so its text is the first label of the screen.
			foreach (GameObject g in Engine.objects)
				if (g.live && g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is GUIText t && t.enabled && !t.destroyed) AddLabel(t.text, null);
			matrix = Matrix4x4.identity;
			GUILayout.Reset();
			click = pendingClick;
			pendingClick = null;
		}

		internal static void EndFrame()
		{
			EngineHost.screen = items;
			click = null;
		}

		static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
			float x = Math.Min(a.x, b.x), y = Math.Min(a.y, b.y);
			return new Rect(x, y, Math.Max(a.x, b.x) - x, Math.Max(a.y, b.y) - y);
		}

		// An item whose rectangle is known (null: placed by layout) and lies wholly outside the screen is not on it.
		static bool OffScreen(Rect? r)
		{
			return r != null && (r.Value.xMax < 0 || r.Value.yMax < 0 || r.Value.xMin > Screen.width || r.Value.yMin > Screen.height);
		}

		internal static void AddLabel(string text, Rect? r)
		{
			if (!string.IsNullOrEmpty(text) && !OffScreen(r)) items.Add(new ScreenItem { text = text, screenRect = r ?? new Rect() });
		}

		internal static bool AddButton(string text, Texture image, GUIStyle style, Rect? r)
		{
			if (OffScreen(r)) return false;
			string label = !string.IsNullOrEmpty(text) ? text : image != null ? image.name : style != null ? style.name : "";
			items.Add(new ScreenItem { text = label, isButton = true, screenRect = r ?? new Rect() });
			// Unity's buttons respond to the mouse, but here a button reports a click only on the
			// frame after EngineHost.Click named its label (its text, else its image name, else
			// its style name). Only the first matching button that frame gets the click, because
			// the click is cleared once it is taken.
			if (click == null || click != label) return false;
			click = null;
			return true;
		}

		public static void Label(Rect position, string text) { AddLabel(text, ToScreen(position)); }
		public static void Label(Rect position, string text, GUIStyle style) { AddLabel(text, ToScreen(position)); }

		public static void Box(Rect position, string text, GUIStyle style) { AddLabel(text, ToScreen(position)); }

		public static bool Button(Rect position, string text, GUIStyle style) { return AddButton(text, null, style, ToScreen(position)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return AddButton(null, image, style, ToScreen(position)); }

		/// <summary>
		/// This draws nothing and records nothing, unlike Unity, which draws the texture part
		/// inside the rectangle.
		/// </summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
	}

	public static class GUILayout
	{
		static readonly Stack<string> groups = new Stack<string>();

		internal static void Reset() { groups.Clear(); }

		static void Begin(string kind) { groups.Push(kind); }
		static void End() { if (groups.Count > 0) groups.Pop(); }

		public static void BeginArea(Rect screenRect) { Begin("area"); }
		public static void BeginArea(Rect screenRect, GUIStyle style) { Begin("area"); }
		public static void EndArea() { End(); }

		public static void BeginVertical(params GUILayoutOption[] options) { Begin("vertical"); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { Begin("vertical"); }
		public static void EndVertical() { End(); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin("horizontal"); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { Begin("horizontal"); }
		public static void EndHorizontal() { End(); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Begin("scroll");
			// The position comes back unchanged, unlike Unity, which returns the position moved by
			// the user's scrolling.
			return scrollPosition;
		}
		public static void EndScrollView() { End(); }

		public static void FlexibleSpace() { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.AddLabel(text, null); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.AddLabel(text, null); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.AddLabel(content != null ? content.text : null, null);
		}
		public static void Label(Texture image, params GUILayoutOption[] options) { }

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.AddButton(text, null, style, null);
		}
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.AddButton(content != null ? content.text : null, content != null ? content.image : null, style, null);
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("minWidth", minWidth); }
	}

	public sealed class GUILayoutOption
	{
		internal readonly string type;
		internal readonly float value;

		internal GUILayoutOption(string type, float value) { this.type = type; this.value = value; }
	}

	public static class GUILayoutUtility
	{
		/// <summary>
		/// This is always an empty rectangle here, unlike Unity, which gives the rectangle of the
		/// last layout element.
		/// </summary>
		public static Rect GetLastRect() { return new Rect(); }
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(Texture image) { this.image = image; }
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public float fixedWidth, fixedHeight;
		public RectOffset margin = new RectOffset(), padding = new RectOffset();
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState();
		public GUIStyleState onActive = new GUIStyleState(), onFocused = new GUIStyleState();
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8
	}

	public class Event
	{
		static readonly Event repaint = new Event();

		public EventType type = EventType.Repaint;

		/// <summary>
		/// Every read gives the same shared object reset to Repaint, so code waiting for mouse or
		/// key events never sees one, unlike Unity, which gives the event being handled.
		/// </summary>
		public static Event current { get { repaint.type = EventType.Repaint; return repaint; } }
	}
}
