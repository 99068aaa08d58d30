using UnityEngine;

public partial class MujiController : MonoBehaviour
{
    #region Private Fields
    private Animator MujiAnimator;
    #endregion

    #region Serialized Private Fields
    [SerializeField] private ParticleSystem mujiParticleSystem;
    [SerializeField] private SpriteRenderer[] eyebrows;
    #endregion
    
    #region Private Fields
    private AudioClip particleSystemSound;
    #endregion
    

    // Use this for initialization
    void Start ()
    {
        // Loaded in Start, so PlayOrStopParticleSystem called before Start plays a null clip.
        particleSystemSound = Resources.Load<AudioClip>("Audio/Emotions/Muji Particle System");
        MujiAnimator = GetComponent<Animator>();
    }

    /// <summary>
    /// Enables or disables the renderer for all the Muji's eyebrows
    /// </summary>
    /// <param name="shouldEnable"> true to enable, false to disable </param>
    private void EnableOrDisableEyebrowsRenderers(bool shouldEnable)
    {
        foreach (SpriteRenderer eyebrow in eyebrows)
            eyebrow.enabled = shouldEnable;
    }

    public void SetShouldNotSleepEvent()
    {
        // Only clears the flag. Setting ShouldSleep to true happens in the state behaviours.
        MujiAnimator.SetBool("ShouldSleep" , false);
    }

    /// <summary>
    /// Returns the normalized time of the current Muji's animation
    /// </summary>
    public float GetCurrentMujiAnimationNormalizedTime()
    {
        // normalizedTime counts loops, so it goes above 1 for a looping state, for example 2.5 is
        // halfway through the third cycle.
        return MujiAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    public void PlayOrStopParticleSystem(bool shouldPlay)
    {
        if (shouldPlay)
        {
            // The sound plays only on start. Stopping the particles is silent.
            SoundsPlayer.PlaySound(particleSystemSound, 0.3f);
            mujiParticleSystem.Play();
        }
        else
        {
            mujiParticleSystem.Stop();
        }
    }

    public void EnableEyebrowsRenderers()
    {
        EnableOrDisableEyebrowsRenderers(true);
    }
    
    public void DisableEyebrowsRenderers()
    {
        EnableOrDisableEyebrowsRenderers(false);
    }
}
