/*
 * Puts its GameObject on the focus stack while enabled and takes it off when disabled.
 */
using UnityEngine;

public class FocusableObject : MonoBehaviour
{
    void OnEnable()
    {
        FocusSystem.AddObjectToFocusList(gameObject);
    }

    void OnDisable()
    {
        FocusSystem.RemoveObjectFromFocusList(gameObject);
    }
}
