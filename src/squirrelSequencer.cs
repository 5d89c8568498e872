/*
 * Replays a clip after random pauses with random facing, and raises its sorting order partway
 * through each pass. Each rewind stops the clip and starts repeatDelay. repeatDelay sets
 * backLayer, waits loopRepeatMin to loopRepeatMax seconds, restarts the clip from frame 0 and
 * mirrors groupParent about half the time.
 */
using System.Collections;
using FTRuntime;
using UnityEngine;

public class squirrelSequencer : MonoBehaviour
{
	public SwfClipController mySWFController;

	public SwfClip mySWFClip;

	public float loopRepeatMin = 1f;

	public float loopRepeatMax = 5f;

	private int switchLayerAt = 31;

	private int backLayer = 33;

	private int frontLayer = 44;

	public GameObject groupParent;

	private int myPreviousFrame;

	private void OnEnable()
	{
		mySWFController.OnRewindPlayingEvent += detectRepeat;
		mySWFClip.OnChangeCurrentFrameEvent += layerSwitch;
	}
	private void OnDisable()
	{
		mySWFController.OnRewindPlayingEvent -= detectRepeat;
		mySWFClip.OnChangeCurrentFrameEvent -= layerSwitch;
	}
	private void detectRepeat(SwfClipController e)
	{
		mySWFController.Stop(true);
		StartCoroutine(repeatDelay());
	}
	private void layerSwitch(SwfClip aSwfClip)
	{
		// Tracking the previous frame makes the switch fire once, when playback crosses
		// switchLayerAt going forward.
		if (mySWFClip.currentFrame >= switchLayerAt && myPreviousFrame < switchLayerAt)
		{
			mySWFClip.sortingOrder = frontLayer;
		}
		myPreviousFrame = mySWFClip.currentFrame;
	}
	private IEnumerator repeatDelay()
	{
		mySWFClip.sortingOrder = backLayer;
		yield return new WaitForSeconds(UnityEngine.Random.Range(loopRepeatMin, loopRepeatMax));
		mySWFController.GotoAndPlay(0);
		// Rounding a draw from 0 to 1 gives 1 for values above 0.5, so both facings are about
		// equally likely.
		if (Mathf.Round(UnityEngine.Random.Range(0f, 1f)) == 1f)
		{
			groupParent.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			groupParent.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
}
