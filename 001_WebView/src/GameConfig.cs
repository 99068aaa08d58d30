/*
 * Holds game-mode score state as static fields, shared by the game scripts and kept for the app's
 * whole run rather than reset by scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameConfig
{
    public static int gameScore = 0;
    public static int pointsIncrease = 20;
    public static int wrongNotesCounter = 0;
    public static int phaseCounter = 0;
    public static int phaseJump = 20;
    public static int maxScore = 0;
    public static List<bool> hitOnTime = new List<bool>();
    public static List<bool> correctNotes = new List<bool>();
    public static bool gameEnded = false;
    public static bool showedScore = false;
}
