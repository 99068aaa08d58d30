using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     A set of key combinations, of which any one triggers the mapping.
/// </summary>
public class KeyComboMapping : MonoBehaviour
{
    public List<KeyCombo> KeyCombos;


    /// Any combo is pressed
    public bool Get()
    {
        foreach (KeyCombo combo in KeyCombos)
        {
            if (combo.GetCombo())
            {
                return true;
            }
        }

        return false;
    }

    /// Any combo was pressed down
    public bool GetDown()
    {
        foreach (KeyCombo combo in KeyCombos)
        {
            if (combo.GetComboDown())
            {
                return true;
            }
        }

        return false;
    }
}
