using System.IO;
using UnityEngine;

/// <summary>
/// Loads an image file (PNG or JPEG) from disk into a Sprite, for the custom background of the
/// play-along scene.
/// </summary>
public class StreamingAssetsImageLoader : MonoBehaviour
{
    /// <summary>
    /// The sprite covers the whole image with its pivot in the centre. A missing or unreadable file
    /// gives null.
    /// </summary>
    public Sprite GetSpritefromImage(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogWarning("Image not found: " + path);
            return null;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(path)))
        {
            Debug.LogWarning("Image could not be read: " + path);
            return null;
        }

        texture.name = Path.GetFileNameWithoutExtension(path);

        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
