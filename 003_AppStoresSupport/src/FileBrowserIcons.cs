/*
 * Chooses a sprite for each file extension from ordered extension lists, falling back to a generic
 * file sprite; a directory sprite is kept alongside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FileBrowserIcons
{
    public List<SpriteExtensionsPair> ExtensionSprites = new List<SpriteExtensionsPair>();
    public Sprite DirectorySprite;
    public Sprite GenericFileSprite;


    public Sprite GetSpriteForExtension(string extension)
    {
        foreach (SpriteExtensionsPair pair in ExtensionSprites)
        {
            // This is an exact, case-sensitive list match, and the first listed pair wins when an
            // extension appears in more than one.
            if (pair.Extensions.Contains(extension))
            {
                return pair.Sprite;
            }
        }

        return GenericFileSprite;
    }
}
