/*
 * Plays an easter egg's sound and animation on request, ignoring requests while the animator's
 * IsPlaying flag is set.
 */
using UnityEngine;

public class EE_ClickToPlay : MonoBehaviour, IClickToPlay
{
    public Animator myAnimator;
    public AudioClip mySound;

    public void playEE()
    {        
        // EE_PreventRepeat clears this flag when the animator state exits.
        if(myAnimator.GetBool("IsPlaying") == false)
        {
            playSound(mySound);
            myAnimator.SetTrigger("PlayEE");
            myAnimator.SetBool("IsPlaying", true);
        }
    }

    void playSound(AudioClip audioClip)
    {
        if (audioClip != null)
        {
            MusicPlayer.instance.PlaySFX(audioClip);
        }
    }
}
