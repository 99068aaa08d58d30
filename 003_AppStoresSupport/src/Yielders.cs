using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared yield instructions, so coroutines don't allocate a new one on every wait.
/// </summary>
public static class Yielders
{
    public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

    private static readonly Dictionary<float, WaitForSeconds> waitForSeconds = new Dictionary<float, WaitForSeconds>();

    /// <summary>
    /// One instance per duration, made on first use and reused after.
    /// </summary>
    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        WaitForSeconds wait;
        if (!waitForSeconds.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            waitForSeconds[seconds] = wait;
        }
        return wait;
    }
}
