using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     A mapping of a key combination, where all specified keys are pressed, and only one of them triggered the event.
///     Eg. ctrl + c triggers when c is pressed, but ctrl is already pressed, therefore: Copy
/// </summary>
[Serializable]
public class KeyCombo
{
    public List<KeyCode> Keys;


    /// All keys are pressed
    public bool GetCombo()
    {
        foreach (KeyCode key in Keys)
        {
            if (!Input.GetKey(key))
            {
                return false;
            }
        }

        return true;
    }

    /// All keys are pressed, and at least one key was pressed down
    public bool GetComboDown()
    {
        if (GetCombo())
        {
            foreach (KeyCode key in Keys)
            {
                if (Input.GetKeyDown(key))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
