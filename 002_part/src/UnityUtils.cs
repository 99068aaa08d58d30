/*
 * Quits the application through Application.Quit, which is ignored inside the Editor.
 */
using UnityEngine;

public static class UnityUtils
{
    public static void ExitApplication()
    {
        Application.Quit();
    }
}
