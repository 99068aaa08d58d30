using UnityEngine.UI;

/// <summary>
/// The raycaster inside each dialog; Dialog turns it off when the dialog starts to close, so no
/// click reaches a dialog on its way out, and back on when a hidden dialog is reset.
/// </summary>
public class CustomGraphicRaycaster : GraphicRaycaster
{
}
