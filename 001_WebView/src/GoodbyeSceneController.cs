/*
 * Fades in from black, then quits the application. In automatic mode it quits after three seconds;
 * otherwise it quits on an X key or a mouse press, but only after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoodbyeSceneController : MonoBehaviour
{

    [SerializeField] private SceneTransitions SceneTransitions;
    [SerializeField] private GameObject blackOverlay;
    [SerializeField] private bool automaticExit;
    private bool exitAllowed;

    private void Start()
    {
        SceneTransitions.EnterScene(blackOverlay, false);
        if(automaticExit == true)
        {
            // Invoke finds Exit by its name string, so renaming the method breaks this call
            // without a compile error.
            Invoke("Exit", 3f);
        }
        else
        {
            StartCoroutine(LetExit());
        }
    }

    void OnGUI()
    {
        Event e = Event.current;
        // Presses before exitAllowed turns true are dropped, not kept for later.
        if (automaticExit == false && exitAllowed == true)
        {
            if (e.type == EventType.KeyDown && e.keyCode == KeyCode.X)
            {
                Exit();
            }
            else if (e.type == EventType.MouseDown)
            {
                Exit();
            }
        }

    }

    private IEnumerator LetExit()
    {
        yield return new WaitForSeconds(5);
        exitAllowed = true;
    }

    private void Exit()
    {
        Application.Quit();
    }
}
