/*
 * Paints the Graphic on the same GameObject with the shared default color, both when it is edited
 * in the Inspector and when it wakes at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundColorSetter : MonoBehaviour
{
    //=========================================================================
    private void OnValidate()
    {
        Setup();
    }

    //=========================================================================
    private void Awake()
    {
        Setup();
    }

    //=========================================================================
    private void Setup()
    {
        var graphic = GetComponent<Graphic>();

        // An object without a Graphic is left untouched.
        if (graphic == null) return;
        
        graphic.color = BackgroundColorSetterConfiguration.DefaultColor;
    }
}
