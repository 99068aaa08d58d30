/*
 * Runs the sleeping state. It snores on entry and once per animation loop. When the beat system
 * value stops being below 1, it sets ShouldWakeUp once, calls the beat system with false, starts
 * the alarm ringing, disables the Muji toggles and loops the alarm start clip. Leaving the state
 * ends that loop by its id and plays the alarm end clip.
 */
using UnityEngine;

public class SleepingStateController : StateMachineBehaviour
{
    #region Private Fields
    private const float stateThresholdToWakeUp = 1;

    /// <summary>
    /// The wake check fires once per sleep; each entry sets it back.
    /// </summary>
    private bool isShouldWakeUpFalse = true;

    private int numberCycles = 1;
    #endregion
    
    #region Sounds
    private AudioClip snoring;
    private AudioClip alarmClockStart;
    private AudioClip alarmClockEnd;
    #endregion

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        isShouldWakeUpFalse = true;
        // Each entry resets the counter, so snore timing starts fresh for this sleep.
        numberCycles = 1;
        snoring = Resources.Load<AudioClip>("Audio/Emotions/Sleeping");
        alarmClockStart = Resources.Load<AudioClip>("Audio/Emotions/Alarm Clock Start");
        alarmClockEnd = Resources.Load<AudioClip>("Audio/Emotions/Alarm Clock End");
        
        SoundsPlayer.PlaySound(snoring, 0.3f);
    }

    /// <summary>
    /// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    /// </summary>
    public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        #region Sleeping Sounds
        // With numberCycles starting at 1, a snore plays when normalizedTime passes 1, then 2, and
        // so on. For example, 1.02 / 1 > 1 plays a snore and raises the divisor to 2.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime / numberCycles > 1)
        {
            numberCycles++;
            SoundsPlayer.PlaySound(snoring, 0.3f);
        }
        #endregion

        if (!GameController.IsBeatSystemValueBelowThreshold(stateThresholdToWakeUp) && isShouldWakeUpFalse)
        {
            animator.SetBool("ShouldWakeUp", true);
            isShouldWakeUpFalse = false;
            #region Sounds
            GameController.EnableDisableBeatSystem(false, -1);
            GameController.EnableAlarmClockRinging();
            GameController.EnableAndDisableMujiToggles(false);
            // The id ties this looping sound to the UnloopSoundsWithId call in OnStateExit.
            SoundsPlayer.PlaySound(alarmClockStart, 0.3f, 
                "Alarm Clock Start", 1, 0, true);
            #endregion
        }
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        #region Sounds
        SoundsPlayer.UnloopSoundsWithId("Alarm Clock Start");
        SoundsPlayer.PlaySound(alarmClockEnd, 0.3f);
        GameController.OnExitingSleepingState();
        #endregion
    }
}
