/*
 * Shows one child at a time, chosen at random each time the current clip finishes a pass.
 * PlayRandomBird detaches detectRepeat from every child, stops and hides them all, then attaches
 * it only to the chosen child and plays that child from frame 0. As a result, only the visible
 * clip's rewind triggers the next pick.
 */
using System.Collections.Generic;
using FTRuntime;
using UnityEngine;

public class birdFlashSequencer : MonoBehaviour
{
	private List<GameObject> birdArray;

	private SwfClipController chosenBirdController;
    private void Start()
    {
        birdArray = HelperMethods.GetChildren(gameObject);
        PlayRandomBird();
    }
    private void PlayRandomBird()
    {
        int index = UnityEngine.Random.Range(0, birdArray.Count);
        foreach (GameObject bird in birdArray)
        {
            SwfClipController controller = bird.GetComponent<SwfClipController>();
            controller.OnRewindPlayingEvent -= detectRepeat;
            controller.Stop(true);
            bird.SetActive(value: false);
        }
        chosenBirdController = birdArray[index].GetComponent<SwfClipController>();
        chosenBirdController.OnRewindPlayingEvent += detectRepeat;
        birdArray[index].SetActive(value: true);
        chosenBirdController.GotoAndPlay(0);
    }
    private void detectRepeat(SwfClipController e)
    {
        chosenBirdController.Stop(true);
        PlayRandomBird();
    }
    private void OnEnable()
    {
        // On the first enable this runs before Start, so nothing is chosen yet and Start's own
        // subscription is not doubled.
        if (chosenBirdController)
        {
            chosenBirdController.OnRewindPlayingEvent += detectRepeat;
        }
    }
    private void OnDisable()
    {
        if (chosenBirdController)
        {
            chosenBirdController.OnRewindPlayingEvent -= detectRepeat;
        }
    }
}
