// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle): nothing is drawn and no button is ever pressed.
using System;

namespace UnityEngine
{
	public enum EventType { Repaint = 7 }

	/// <summary>The event an OnGUI call handles. The stand-in never calls OnGUI, so there is no current event.</summary>
	public sealed partial class Event
	{
		public static Event current { get { return null; } }
		public EventType type { get; set; }
	}

	public partial class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public partial class GUIStyle
	{
		GUIStyleState mNormal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyleState normal { get { return mNormal; } set { mNormal = value; } }
		public int fontSize { get; set; }
	}

	public sealed partial class GUILayoutOption
	{
		internal readonly string mKind;
		internal readonly float mValue;
		internal GUILayoutOption(string kind, float value) { mKind = kind; mValue = value; }
	}

	public partial class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
	}

	public partial class GUILayout
	{
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void FlexibleSpace() { }

		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		/// <summary>
		/// The position comes back unchanged because no input is read. Unity returns the scroll
		/// position after the user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
