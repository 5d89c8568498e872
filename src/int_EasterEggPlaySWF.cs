/*
 * Plays this object's clip, and its audio source if it has one. A call while the clip is already
 * playing does nothing.
 */
using FTRuntime;
using UnityEngine;

public class int_EasterEggPlaySWF : MonoBehaviour, IClickToPlay
{
    public void playEE()
    {
        SwfClipController controller = GetComponent<SwfClipController>();
        if (!controller.isPlaying)
        {
            controller.Play(true);
            AudioSource audioSource = GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.Play();
            }
        }
    }
}
