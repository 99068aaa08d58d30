using UnityEngine;

/// <summary>
/// Marks this game object as DontDestroyOnLoad.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    /// <summary>
    /// Keeps this object alive across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad (gameObject);
    }
}
