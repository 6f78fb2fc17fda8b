using UnityEngine;
using UnityEngine.UI;

public static class RawImageExtension
{
    public static void load_from_url(this RawImage rawimage, string url, System.Action action = null)
    {
        RawImageLoadFromUrl loader = rawimage.gameObject.AddComponent<RawImageLoadFromUrl>();
        loader.url = url;
        loader.action = action;
    }

    /// <summary>
    /// Sizes the image to fit within max x max keeping its texture's aspect, e.g. a 200x100
    /// texture with max 80 gives 80x40.
    /// </summary>
    public static void adjust_ratio(this RawImage rawimage, float max)
    {
        Texture texture = rawimage.texture;
        if (texture == null || texture.width <= 0 || texture.height <= 0)
        {
            return;
        }
        float ratio = (float)texture.width / texture.height;
        rawimage.rectTransform.sizeDelta = ratio >= 1 ? new Vector2(max, max / ratio) : new Vector2(max * ratio, max);
    }
}
