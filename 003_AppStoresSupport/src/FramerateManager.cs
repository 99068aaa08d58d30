/*
 * Sets Unity's target frame rate to 30 fps, to 60 fps, or to -1, which lets the platform use its
 * default rate.
 */
using UnityEngine;

public static class FramerateManager {
	private const int BATTERY_FPS = 30;
	private const int PERFORMANCE_FPS = 60;

	public static void BatteryMode() {
		Application.targetFrameRate = BATTERY_FPS;
	}

	public static void PerformanceMode() {
		Application.targetFrameRate = PERFORMANCE_FPS;
	}

	public static void FullThrottleMode() {
		Application.targetFrameRate = -1;
	}
}
