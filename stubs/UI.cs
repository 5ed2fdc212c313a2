// Stand-in for Unity's UI: UnityEngine.UI (Graphic, Text, Image, Button, VerticalLayoutGroup) and
// UnityEngine's Canvas, CanvasGroup, Sprite, Texture2D and TextAnchor. They hold what the game sets and
// reads; nothing is drawn (the host prints the active Texts).
using UnityEngine.UI;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft }

	public class Canvas : Behaviour { }

	/// <summary>Fades a UI subtree; alpha starts at 1 as in Unity.</summary>
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	/// <summary>Pixels of an image; here only its size (the host makes blank ones).</summary>
	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot };
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>Base of the UI elements with a colour (white, as Unity starts it).</summary>
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	/// <summary>The host presses a button by calling its handler method (its `click` command).</summary>
	public class Button : MonoBehaviour { }

	public class VerticalLayoutGroup : MonoBehaviour
	{
		public float spacing;
	}
}
