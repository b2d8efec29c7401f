// Stand-in for Unity's immediate-mode GUI (Unity can't be had here): nothing is drawn; a button
// returns true when the host has asked for a click on that text ("gui TEXT"), fields keep text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static string click;
		public static GUISkin skin;
		public static Color color = Color.white;
		public static bool enabled = true;
		public static int depth;

		// Host side: the next GUI.Button showing this text returns true.
		public static void StandInClick(string text) { click = text; }
		internal static void BeginFrame() { }
		internal static void EndFrame() { }

		public static bool Button(Rect r, string text)
		{
			if (click == null || text != click) return false;
			click = null;
			return true;
		}
		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, text); }
		public static void Box(Rect r, string text) { }
		public static void Box(Rect r, string text, GUIStyle style) { }
		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle style) { }
		public static string TextField(Rect r, string text) { return text; }
		public static string TextField(Rect r, string text, int maxLength) { return text != null && text.Length > maxLength ? text.Substring(0, maxLength) : text; }
		public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view) { return scroll; }
		public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view, GUIStyle h, GUIStyle v) { return scroll; }
		public static void EndScrollView() { }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
