using UnityEngine;

/// <summary>
/// Empty component; scene persistence is handled by ClassCountdownController.
/// </summary>
public class CountdownKeepBetweenScenes : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
