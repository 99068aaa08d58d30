/*
 * Sets a button's idle sprite and pressed sprite; SpriteState is a struct, so it is copied, edited
 * and written back.
 */
using UnityEngine.UI;

public static class ButtonExtensions
{
    public static void SetUpAndDownSprites(this Button btn, UnityEngine.Sprite up, UnityEngine.Sprite down)
    {
        SpriteState sts = btn.spriteState;
        sts.pressedSprite = down;
        btn.spriteState = sts;
        btn.image.sprite = up;
    }
}
