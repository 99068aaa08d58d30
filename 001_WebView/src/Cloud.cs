/*
 * Marks a cloud object and holds its horizontal speed, used by CloudLayer.
 */
using UnityEngine;

public class Cloud : MonoBehaviour { public float Speed = 10.0f; }
