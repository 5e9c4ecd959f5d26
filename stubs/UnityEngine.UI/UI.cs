// Stand-in for the engine's UI package (UnityEngine.UI): Graphic, Image and Text hold what a player
// would see; nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		/// <summary>Sizes the rect to the sprite's pixels.</summary>
		public void SetNativeSize()
		{
			if (sprite != null && GetComponent<RectTransform>() is RectTransform rect)
			{
				rect.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}
}
