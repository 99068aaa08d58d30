/*
 * On entering the state it reads ShouldDance and uses it to drive music, the Muji's particle
 * system and a stop-dancing sound. The MujiController is fetched once and cached.
 */
using UnityEngine;

public class StartStopDancingStateController : StateMachineBehaviour
{
    private MujiController mujiController;
    
    private AudioClip stopDancingSound;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (mujiController == null)
            mujiController = animator.gameObject.GetComponent<MujiController>();
        
        var shouldDance = animator.GetBool("ShouldDance");
        
        // The call with false as its second argument follows ShouldDance, while the calls below
        // with true receive its opposite.
        GameController.PlayOrStopMusic(shouldDance, false);
        
        #region Particle System
        mujiController.PlayOrStopParticleSystem(shouldDance);      
        #endregion
        
        #region Dancing, Stop Dancing, and Playing Default Music
        if (!shouldDance)
        {
            if (stopDancingSound == null)
            {
                stopDancingSound = Resources.Load<AudioClip>("Audio/Emotions/Stop Dancing");
            }
            SoundsPlayer.PlaySound(stopDancingSound, 0.3f
                                   , null, 1, 0.5f);
            GameController.PlayOrStopMusic(true, true);
        }
        else
        {
            GameController.PlayOrStopMusic(false, true);
        }
        #endregion
    }
}
