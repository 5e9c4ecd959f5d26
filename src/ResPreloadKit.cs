using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image that a scene or popup loads before it starts; the sprite goes into the Image or
/// SpriteRenderer on the same object.
/// </summary>
public class ResPreloadKit : MonoBehaviour
{
	public ResManager.Asset _asset;

	/// <summary>
	/// The callback runs whether the image is found or not.
	/// </summary>
	public void Load(CallbackType.CallbackV callback)
	{
		ResManager.Instance.LoadAsset(_asset, (obj) =>
		{
			obj.cached = true;
			Image image = GetComponent<Image>();
			if (null != image)
			{
				image.sprite = obj.sprite;
			}
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (null != spriteRenderer)
			{
				spriteRenderer.sprite = obj.sprite;
			}
			if (null != callback)
			{
				callback();
			}
		}, (obj) =>
		{
			if (null != callback)
			{
				callback();
			}
		});
	}
}
