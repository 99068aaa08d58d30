/*
 * Holds inspector-set tube colours and key images; its Start method is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TubeColors : MonoBehaviour
{
    [SerializeField]
    private Color32[] ColorsTubes = new Color32[0];

    [SerializeField]
    private Image[] TubeKeys;

    void Start()
    {
    }
}
