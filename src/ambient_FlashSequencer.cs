/*
 * Plays one randomly chosen child clip at a time, with a random pause between plays. OnEnable
 * gathers the children that have a clip controller, stops and hides them, hooks each child's
 * rewind event to detectRepeat and starts the first pause. When the playing clip rewinds,
 * detectRepeat stops it and starts a new pause, and PlayRandomChild then shows another child. The
 * pause is a DOTween move of this object's Z to 1, and its random duration serves as the timer.
 */
using System.Collections.Generic;
using DG.Tweening;
using FTRuntime;
using UnityEngine;

public class ambient_FlashSequencer : MonoBehaviour
{
	private List<GameObject> childArray = new List<GameObject>();

	/// <summary>
	/// Pause length in seconds is drawn between x and y, inclusive. The default (0, 0) gives no
	/// pause, so the next child starts at once.
	/// </summary>
	public Vector2 loopPauseRange = new Vector2(0f, 0f);

	private SwfClipController chosenChildController;
    private void PlayRandomChild()
	{
		// The int Range excludes its upper bound, so the index is 0 to Count - 1. The child that
		// just played can be chosen again.
		int chosenIndex = UnityEngine.Random.Range(0, childArray.Count);
		int childIndex = 0;
		foreach (GameObject child in childArray)
		{
			if (childIndex != chosenIndex)
			{
				child.GetComponent<SwfClipController>().Stop(true);
				child.SetActive(value: false);
			}
			childIndex++;
		}
		chosenChildController = childArray[chosenIndex].GetComponent<SwfClipController>();
		childArray[chosenIndex].SetActive(value: true);
		chosenChildController.GotoAndPlay(0);
	}
	private void detectRepeat(SwfClipController e)
	{
		chosenChildController.Stop(true);
		base.transform.position = new Vector3(0f, 0f, 0f);
		base.transform.DOMoveZ(1f, UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y)).OnComplete(delayCall)
			.SetAutoKill(autoKillOnCompletion: true);
	}
	private void delayCall()
	{
		PlayRandomChild();
	}
    private void OnEnable()
    {
        // Only children with a clip controller take part; any other child is left as it is.
        childArray = HelperMethods.GetChildren(gameObject).FindAll(child => child.GetComponent<SwfClipController>() != null);
        foreach (GameObject child in childArray)
        {
            SwfClipController controller = child.GetComponent<SwfClipController>();
            controller.Stop(true);
            child.SetActive(value: false);
            controller.OnRewindPlayingEvent += detectRepeat;
        }
        base.transform.DOMoveZ(1f, UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y)).OnComplete(delayCall)
            .SetAutoKill(autoKillOnCompletion: true);
    }
    private void OnDisable()
    {
        foreach (GameObject child in childArray)
        {
            SwfClipController controller = child.GetComponent<SwfClipController>();
            if (controller != null)
            {
                controller.OnRewindPlayingEvent -= detectRepeat;
            }
        }
    }
}
