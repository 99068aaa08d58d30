using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sprite shared by every extension in the list.
/// </summary>
[Serializable]
public class SpriteExtensionsPair
{
    public Sprite Sprite;
    public List<string> Extensions = new List<string>();
}
