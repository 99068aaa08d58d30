/// <summary>
/// Keeps the behaviour rating across scene loads: the stars won (from 1, the first star shown)
/// and the alarm count that sets the ship's damage.
/// </summary>
public static class BehaviourState
{
	public static int starsConquered = 1;
	public static int alarmCount;
}
