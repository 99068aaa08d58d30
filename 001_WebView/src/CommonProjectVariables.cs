/*
 * Holds a shared, writable tempo setting that starts at 90.
 */
using UnityEngine;

public static class CommonProjectVariables {
	public static int projectTempo = 90;
}
