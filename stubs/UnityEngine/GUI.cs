// Stands in for Unity's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIStyleState, TextAnchor) and Screen:
// nothing is drawn; Box and DrawTexture are recorded in GUI.records for the host and tests.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUISkin : Object { }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	// One Box or DrawTexture call of the last OnGUI pass.
	public class GUIRecord
	{
		public string kind;		// "box" | "texture"
		public Rect rect;		// absolute: the enclosing groups' offsets and clipping are applied
		public string text;		// box text (null for textures)
		public Color color;		// GUI.color at the call
		public string texture;	// texture name (null for boxes)

		public override string ToString() { return kind + " " + rect + " " + (kind == "box" ? text : texture); }
	}

	public static class GUI
	{
		public static List<GUIRecord> records = new List<GUIRecord>();
		public static Color color = Color.white;
		public static GUISkin skin;
		static List<Rect> groups = new List<Rect>();	// absolute and unclipped

		// Engine-core calls it before the OnGUI pass of each frame.
		internal static void BeginFrame() { records.Clear(); groups.Clear(); }

		internal static void Reset() { BeginFrame(); color = Color.white; skin = null; }

		static Rect Offset(Rect r)
		{
			if (groups.Count == 0) return r;
			Rect o = groups[groups.Count - 1];
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		// Placed in the innermost group and clipped to every enclosing group, as Unity draws it.
		// A rect clipped away entirely is recorded 0 wide (or 0 high), not left out.
		static Rect Abs(Rect r)
		{
			Rect a = Offset(r);
			foreach (Rect g in groups)
			{
				float x = Mathf.Max(a.xMin, g.xMin), y = Mathf.Max(a.yMin, g.yMin);
				a = new Rect(x, y, Mathf.Max(0f, Mathf.Min(a.xMax, g.xMax) - x), Mathf.Max(0f, Mathf.Min(a.yMax, g.yMax) - y));
			}
			return a;
		}

		public static void Box(Rect position, string text) { Box(position, text, null); }

		public static void Box(Rect position, string text, GUIStyle style)
		{
			records.Add(new GUIRecord { kind = "box", rect = Abs(position), text = text, color = color });
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			records.Add(new GUIRecord { kind = "texture", rect = Abs(position), color = color, texture = image == null ? null : image.name });
		}

		public static void BeginGroup(Rect position)
		{
			groups.Add(Offset(position));
		}

		public static void EndGroup()
		{
			if (groups.Count > 0) groups.RemoveAt(groups.Count - 1);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}
}
