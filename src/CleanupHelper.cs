/*
 * Switches a scene object between a dirty and a clean look and plays the fixing sequence that
 * leads from one to the other. ApplyCurrentState sets visibility from isClean, and runAnimations
 * loads the cleanup sound, starts every clip in playWhenFixing, hides hideWhileFixing and fades
 * the sprites. Each clip's rewind event feeds onAnimationClipComplete. Once the count of those
 * events matches the clip count, endAnimation marks the object clean, reapplies the state and
 * dispatches the completion events.
 */
using System;
using UnityEngine;
using FTRuntime;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class CleanupHelper : MonoBehaviour
{
    public List<GameObject> hideUntilClean;
    public List<GameObject> playWhenFixing;
    public List<GameObject> hideWhileFixing;
    public List<SpriteRenderer> fadeWhenFixing;
    public bool fadeIn;
    public bool isClean;
    /// <summary>
    /// Counts rewind events since the sequence started and is compared against the number of clips
    /// in playWhenFixing.
    /// </summary>
    private int completedAnimations;
     public float fadeAtTime = 1f;
    public float fadeDuration = 1f;
    public AssetReference cleanupMusic;



    // Start is called before the first frame update
    void Start()
    {
        ApplyCurrentState();
        foreach (GameObject g in playWhenFixing)
        {
            // Clips start stopped and hidden, so runAnimations is what first shows and plays them.
            g.GetComponent<SwfClipController>().Stop(true);
            g.SetActive(false);
        }
       
    }

    // Update is called once per frame
    void Update()
    {
     
    }

    public void ApplyCurrentState()
    {
        if (!isClean)
        {
            gameObject.SetActive(true);            
            foreach (GameObject g in hideUntilClean)
            {
                g.SetActive(false);                
            }

            // Sprites start as fully transparent white so the fade toward alpha 1 in runAnimations
            // is visible; this also replaces any tint they had.
            if (fadeIn)
            {
                foreach (SpriteRenderer r in fadeWhenFixing)
                {
                    r.color = new Color(1, 1, 1, 0);
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
            foreach (GameObject g in hideUntilClean)
            {
                g.SetActive(true);
            }
        }
        
    }

    public void runAnimations()
    {
        // Everything below runs in the load callback, so the clips and fades start only after the
        // sound asset has loaded.
        Addressables.LoadAssetAsync<AudioClip>(cleanupMusic).Completed += (AsyncOperationHandle<AudioClip> obj) =>
        {
            if(MusicPlayer.instance != null)
                MusicPlayer.instance.PlaySFX(obj);

            foreach (GameObject g in playWhenFixing)
            {
                g.SetActive(true);
                SwfClipController anim = g.GetComponent<SwfClipController>();
                anim.Play(true);
                anim.OnRewindPlayingEvent += onAnimationClipComplete;
            }

            foreach (GameObject g in hideWhileFixing)
            {
                g.SetActive(false);
            }

            foreach (SpriteRenderer r in fadeWhenFixing)
            {
                if (!fadeIn)
                {
                    r.DOFade(0, fadeDuration).SetDelay(fadeAtTime);
                } else
                {
                    r.DOFade(1, fadeDuration).SetDelay(fadeAtTime);
                }
            }

            // With no clips to play no rewind comes, so the clean state follows at once.
            if (playWhenFixing.Count == 0)
            {
                endAnimation();
            }
        };
    }

    void onAnimationClipComplete(SwfClipController e)
    {
        e.Stop();
        completedAnimations++;
        // With three clips, endAnimation runs on the third rewind event.
        if (completedAnimations == playWhenFixing.Count)
        {           
            endAnimation();
        }
    }

    void endAnimation()
    {
        // With isClean set, ApplyCurrentState deactivates this object and shows every
        // hideUntilClean object.
        isClean = true;
        ApplyCurrentState();
        EventManager.instance.DispatchEvent("onFixAnimationComplete", new FixAnimationEvent());
        EventManager.instance.DispatchEvent("fadeInAmbient", new EmptyEvent());        
    }


}
