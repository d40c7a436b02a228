using UnityEngine;

public static class JPGImageLoader
{
    /// <summary>
    /// Loads the picture at Resources/path. width and height are only the texture's starting size;
    /// LoadImage takes the picture's own.
    /// </summary>
    public static Sprite GetSprite(string path, int width, int height)
    {
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        var asset = Resources.Load<TextAsset>(path);
        tex.LoadImage(asset.bytes);
        return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);
    }
}
