/*
 * Runs the idle state. Each frame it maps the beat system value onto the ShouldDance and
 * ShouldSleep animator flags, and local copies make each SetBool run only on a change. Each time
 * the clip finishes another loop, it picks a random variant for IdleAnimation and redraws the pick
 * when the repeat limit is hit.
 */
using UnityEngine;

public class IdleStateController : StateMachineBehaviour
{
    private int numberCycles;
    #region Private Constants
    private const int maxNumberTimesAnimationCanRepeat = 2;
    private const int numberOfIdleStates = 2;
    #endregion
    #region Private Fields
    private int numberTimesAnimationPlayed;
    private int lastAnimation;
    private bool shouldDance, shouldSleep;
    #endregion
    private float stateThresholdToSleep = 0.24f;
    private bool runOneTime = true;

    /// <summary>
    /// The first entry, and any entry after OnStateExit re-arms runOneTime, resets the counters and
    /// copies the animator's flags. Other entries keep the cached values.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (runOneTime)
        {
            runOneTime = false;
            numberCycles = 0;
            numberTimesAnimationPlayed = 1;
            shouldSleep = animator.GetBool("ShouldSleep");
            shouldDance = animator.GetBool("ShouldDance");
        }
        lastAnimation = animator.GetInteger("IdleAnimation");
    }

    /// <summary>
    /// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    /// </summary>
    public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        bool isBelowSleepThreshold = GameController.IsBeatSystemValueBelowThreshold(stateThresholdToSleep);

        // Dancing takes priority: the sleep checks run only on frames where this branch does not
        // fire.
        if (GameController.IsBeatSystemValueInTopHalf() && !shouldDance)
        {
            animator.SetBool("ShouldDance", true);
            animator.GetComponent<MujiController>().DisableEyebrowsRenderers();
            shouldDance = true;
        }
        else if (isBelowSleepThreshold && !shouldSleep)
        {
            animator.SetBool("ShouldSleep", true);
            shouldSleep = true;
        }
        else if (!isBelowSleepThreshold && shouldSleep)
        {
            animator.SetBool("ShouldSleep", false);
            shouldSleep = false;
        }
        
        // numberCycles starts at 0, so a variant is picked on the first update and again each time
        // normalizedTime passes the next whole number, e.g. 1.0, then 2.0.
        if (stateInfo.normalizedTime >= numberCycles)
        {
            int idleAnimation = Random.Range(0, numberOfIdleStates);
            // The counter starts at 1 for the variant already playing. Once it reaches 2 and the
            // pick matches the entry value lastAnimation, the pick is redrawn until it differs and
            // the counter drops to 0, so the increment below leaves it at 1.
            if (numberTimesAnimationPlayed == maxNumberTimesAnimationCanRepeat && lastAnimation == idleAnimation)
            {
                while (lastAnimation == idleAnimation)
                    idleAnimation = Random.Range(0, numberOfIdleStates);
                numberTimesAnimationPlayed = 0;
            }

            animator.SetInteger("IdleAnimation", idleAnimation);
            numberTimesAnimationPlayed++;
            numberCycles++;
        }
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // runOneTime is re-armed unless both shouldDance and shouldSleep are true.
        if (!shouldDance || !shouldSleep)
        {
            runOneTime = true;
        }
    }
}
