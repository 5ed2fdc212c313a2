// Stand-in for Unity's immediate-mode GUI (GUI.Label, GUIStyle): labels drawn in OnGUI are kept in
// GUI.labels for the host to show (Frames.Step clears them before each OnGUI pass).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static List<(Rect rect, string text)> labels = new List<(Rect rect, string text)>();

		public static void Label(Rect position, string text) { labels.Add((position, text)); }

		public static void Label(Rect position, string text, GUIStyle style) { labels.Add((position, text)); }
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}
}
