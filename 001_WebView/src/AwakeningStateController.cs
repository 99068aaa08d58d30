/*
 * Animator behaviour for the awakening state. On entry it calls the beat system with -1, plays the
 * awakening clip and starts music. On exit it starts the microphone's second phase, calls the beat
 * system with 1 and resets the animator speed.
 */
using UnityEngine;

public class AwakeningStateController : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameController.EnableDisableBeatSystem(true, -1);

        AudioClip awakeClip = Resources.Load<AudioClip>("Audio/Emotions/Awakening");
        SoundsPlayer.PlaySound(awakeClip, 0.3f);

        GameController.PlayOrStopMusic(true, true);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
    
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameController.StartMicrophoneSecondPhase();
        GameController.EnableDisableBeatSystem(true, 1);
        // Restores normal playback speed, whatever speed was set while this state ran.
        animator.speed = 1f;
    }
}
