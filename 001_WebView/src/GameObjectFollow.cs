/*
 * Snaps this object's world position to Target's every frame, leaving rotation and scale
 * untouched. Target must be assigned.
 */
using UnityEngine;

public class GameObjectFollow : MonoBehaviour
{
    public GameObject Target;

    void Update()
    {
        var targetPosition = Target.transform.position;
        var myPosition     = transform.position;

        if(myPosition != targetPosition)
        {
            transform.position = targetPosition;
        }
    }
}
