/*
 * On start, colours each xylophone key image with the colour at the same index, so ColorsXylo
 * needs at least as many entries as XyloKeys.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XyloColors : MonoBehaviour
{
    [SerializeField] Color32[] ColorsXylo = new Color32[] { };

    [SerializeField] Image[] XyloKeys;

    void Start()
    {
        for (int i = 0; i < XyloKeys.Length; i++)
        {
            XyloKeys[i].color = ColorsXylo[i];
        }
    }

}
