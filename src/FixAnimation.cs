/*
 * Plays a "fix" sequence. It hides the decoration, activates this object's children, starts every
 * listed SWF clip and the optional audio, and fades the music out. Each clip's rewind event counts
 * as one completion. When completions reach the number of controllers, it shows the decoration
 * again, hides the children and fades the music back in. Start and end are announced through
 * EventManager, with a FixAnimationEvent carrying the decoration's name and with ambient fade
 * events.
 */
using System.Collections.Generic;
using UnityEngine;
using FTRuntime;

public class FixAnimationEvent
{
    public string decorationName;
}

public class FixAnimation : MonoBehaviour
{
    public GameObject decoration;
    public List<SwfClipController> animationControllers;
    public AudioSource audioSource;
    private List<GameObject> children;
    private int numAnimations;
    private int completedAnimations;


    void Start()
    {
        children = HelperMethods.GetChildren(gameObject);
        // The count is taken once at Start, so controllers added to the list later are not waited
        // for.
        numAnimations = animationControllers.Count;

    }

    public void startAnimation()
    {
        prepareAnimation();
        runAnimations();
    }

    private void prepareAnimation()
    {
        // Reset on every run so the count starts over for each sequence.
        completedAnimations = 0;
        decoration.SetActive(false);
        foreach (GameObject child in children)
        {
            child.SetActive(true);
        }
        EventManager.instance.DispatchEvent("fadeOutAmbient", new { });
        EventManager.instance.DispatchEvent("onFixAnimationStart", new FixAnimationEvent { decorationName = decoration.name });
    }

    private void runAnimations()
    {
        foreach (SwfClipController swf in animationControllers)
        {
            swf.Play(true);
            // Removed first so a repeated startAnimation counts each completion once.
            swf.OnRewindPlayingEvent -= onAnimationClipComplete;
            swf.OnRewindPlayingEvent += onAnimationClipComplete;
        }
        MusicPlayer.FadeOutMusicPlayerVolume(.5f);
        if (audioSource != null)
        {
            audioSource.Play();
        }
    }

    private void endAnimation()
    {
        decoration.SetActive(true);
        foreach (GameObject child in children)
        {
            child.SetActive(false);
        }
        EventManager.instance.DispatchEvent("fadeInAmbient", new { });
        EventManager.instance.DispatchEvent("onFixAnimationComplete", new FixAnimationEvent { decorationName = decoration.name });
        MusicPlayer.FadeInMusicPlayerVolume(1);
        
    }

    private void onAnimationClipComplete(SwfClipController swf)
    {
        swf.Stop(true);
        completedAnimations++;
        // With three controllers, the third rewind ends the sequence. With an empty list, the
        // count starts at 1 and never equals 0.
        if(completedAnimations == numAnimations)
        {
            endAnimation();
        }
    }
}
