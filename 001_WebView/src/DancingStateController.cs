using System.Collections.Generic;
using UnityEngine;

public class DancingStateController : StateMachineBehaviour
{
    #region Private Fields

    bool isShouldDanceFalse;

    #region Sounds Parameters
    private int soundID;
    private int soundTime;
    private const int minTimeForNewSound = 4;
    private const int maxTimeForNewSound = 7;
    private float currentTime;
    #endregion Sounds Parameters
    #endregion Private Fields
    
    readonly Dictionary<string, AudioClip> dancingSoundsDict = 
        new Dictionary<string, AudioClip>();
    
    /// <summary>
    /// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        isShouldDanceFalse = false;
        calculateValuesForNextSound();
    }

    /// <summary>
    /// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    /// </summary>
    public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Below the top half the dance stops.
        var isBeatSystemBelowTopHalf = !GameController.IsBeatSystemValueInTopHalf();
        if (!isBeatSystemBelowTopHalf && isShouldDanceFalse)
        {
            // has to start dancing again
            animator.SetBool("ShouldDance", true);
            isShouldDanceFalse = false;
        }
        else if (isBeatSystemBelowTopHalf && !isShouldDanceFalse) 
        {
            animator.SetBool("ShouldDance", false);
            isShouldDanceFalse = true;
        }
        
        if (Time.time - currentTime >= soundTime)
        {
            AudioClip sound = null;
            // Clips are cached per id, so each dancing sound is loaded from Resources only once
            // per behaviour instance.
            if (!dancingSoundsDict.TryGetValue("Dancing " + soundID, out sound))
            {
                sound = Resources.Load<AudioClip>("Audio/Emotions/Dancing " + soundID);
                dancingSoundsDict.Add("Dancing " + soundID, sound);
            }
            SoundsPlayer.PlaySound(sound, 0.3f);
            calculateValuesForNextSound();
        }
    }

    private void calculateValuesForNextSound()
    {
        var oldID = soundID;
        // A new id is drawn until it differs from the last one, so the same sound never plays
        // twice in a row. Random.Range with ints excludes the upper bound, so ids are 1 to 5.
        while (soundID == oldID)
        {
            soundID = Random.Range(1, 6);
        }
        // The +1 makes the delay range include the max, so it is 4 to 7 seconds.
        soundTime = Random.Range(minTimeForNewSound, maxTimeForNewSound + 1);
        currentTime = Time.time;
    }
}
