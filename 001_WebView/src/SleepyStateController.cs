/*
 * Handles the sleepy state. It plays a sleepy sound on entry. The first time the beat system value
 * reaches the top half, it clears ShouldSleep, hides the eyebrows and plays a quick wake-up sound.
 * If ShouldSleep is still set on exit, GameController is told the Muji is entering sleep.
 */
using UnityEngine;

public class SleepyStateController : StateMachineBehaviour
{
    #region Private Fields
    private bool runOneTime;
    #endregion

    #region Sounds
    private AudioClip sleepySound;
    private AudioClip quickWakeUpSound;
    #endregion

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Re-armed on each entry, so the wake-up reaction fires at most once per visit.
        runOneTime = true;
        
        // Clips are loaded on first use and kept on this behaviour for later entries.
        if (sleepySound == null)
        {
            sleepySound = Resources.Load<AudioClip>("Audio/Emotions/Sleepy");
        }

        SoundsPlayer.PlaySound(sleepySound, 0.3f);
    }

    /// <summary>
    /// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    /// </summary>
    public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        #region Sleepy Start Dancing
        /**** We stop the sleepy animation here. ****/
        if (runOneTime && GameController.IsBeatSystemValueInTopHalf())
        {
            runOneTime = false;
            animator.GetComponent<MujiController>().DisableEyebrowsRenderers(); // we disable the eyebrows once here
            animator.SetBool("ShouldSleep", false);
            if (quickWakeUpSound == null)
            {
                quickWakeUpSound = Resources.Load<AudioClip>("Audio/Emotions/Quick Wake Up");
            }
            SoundsPlayer.PlaySound(quickWakeUpSound, 0.3f);
        }
        #endregion
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetBool("ShouldSleep") == true)
        {
            GameController.OnEnteringSleepingState(animator.gameObject);
        }
    }
}
