/*
 * Extension methods for RenderTexturePainter: one hands a sibling SpriteRenderer's texture to the
 * painter, removes the renderer and reinitialises the painter; the other resets it by showing the
 * complete scribble.
 */
using UnityEngine;

static public class RenderTexturePainterExtension
{
    static public void SetSpriteRendererToSourceTexture( this RenderTexturePainter painter)
    {
        SpriteRenderer spriteRenderer = painter.GetComponent<SpriteRenderer>();
        // With no SpriteRenderer, the method returns early and Init is not called.
        if (null == spriteRenderer)
        {
            return;
        }
        // An existing source texture is kept; the sprite's texture is used only when none is set.
        if(null == painter.sourceTexture)
        {
            Sprite sprite = spriteRenderer.sprite;
            painter.sourceTexture = sprite.texture;
            if(spriteRenderer.enabled)
            {
                painter.isShowSource = true;
            }
        }
        // The renderer is removed even when its texture went unused.
        GameObject.DestroyImmediate(spriteRenderer, false);
        painter.Init();
    }

    static public void ResetPainter(this RenderTexturePainter painter)
    {
        painter.ShowScribbleComplete();
    }
}
