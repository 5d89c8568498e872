/*
 * Moves a sprite toward endPos in stepped motion, pausing for a random time after each leg. Start
 * builds a looping DOTween sequence of callback, move, callback. Each completed loop calls
 * pickNewWalker, which may switch the animator's walker state, freezes the animation and pauses
 * the sequence. A Z-move tween of random length then calls resumeWalk. playMovieClip restarts the
 * animation and, for yoyo loops, mirrors the sprite on the return leg.
 */
using DG.Tweening;
using UnityEngine;

public class ambient_Walker : MonoBehaviour
{
	private Vector3 startPos;

	public float duration = 1f;

	public Vector3 endPos;

	public bool randomStart;

	public Vector2 loopPauseRange = new Vector2(2f, 7f);

	public int frameRate = 12;

	public int numberOfWalkerStates = 4;

	public Ease EaseType = Ease.Linear;

	public bool flipOnLoop = true;

	public LoopType loopType;

	private Sequence walkSequence;

	private SpriteRenderer myRenderer;

	private Animator myAnimator;
	private void Start()
	{
		myRenderer = GetComponent<SpriteRenderer>();
		myAnimator = GetComponent<Animator>();
		startPos = base.transform.position;
		if (numberOfWalkerStates > 1)
		{
			// The int Range excludes its upper bound, so the first pick, like later picks, is 1 to
			// numberOfWalkerStates.
			myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(1, numberOfWalkerStates + 1));
			myAnimator.SetTrigger("SwitchWalker");
		}
		// StopMotion makes the whole sequence advance in frameRate steps per second.
		// SetAutoKill(false) keeps it alive, so it can be paused and resumed across its infinite
		// loops.
		TweenParams walkParams = new TweenParams().SetEase(EaseFactory.StopMotion(frameRate, Ease.Linear)).SetAutoKill(autoKillOnCompletion: false).SetLoops(-1, loopType)
			.OnStepComplete(pickNewWalker);
		walkSequence = DOTween.Sequence();
		walkSequence.AppendCallback(playMovieClip).Append(base.transform.DOLocalMove(endPos, duration).SetEase(EaseType))
			.AppendCallback(playMovieClip);
		walkSequence.SetAs(walkParams);
		if (randomStart)
		{
			walkSequence.Goto(jumpToRandomFrame(frameRate, duration), true);
		}
	}
	private void Update()
	{
	}
	private void playMovieClip()
	{
		myAnimator.speed = 1f;
		if (flipOnLoop && loopType == LoopType.Yoyo)
		{
			// An odd count of completed loops means a yoyo sequence is running backward, from
			// endPos toward the start.
			if (walkSequence.CompletedLoops() % 2 != 0)
			{
				myRenderer.flipX = true;
			}
			else
			{
				myRenderer.flipX = false;
			}
		}
	}
	private void pickNewWalker()
	{
		if (numberOfWalkerStates > 1)
		{
			myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(1, numberOfWalkerStates + 1));
			myAnimator.SetTrigger("SwitchWalker");
		}
		myAnimator.speed = 0f;
		walkSequence.Pause();
		base.transform.DOMoveZ(1f, UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y)).OnComplete(resumeWalk);
	}
	private void resumeWalk()
	{
		walkSequence.Play();
	}
	private float jumpToRandomFrame(int fps, float maxRange)
	{
		// Integer halving, then whole frames at the halved rate. For example, fps 12 and maxRange
		// 1 give 6 frames, so the start time is 0, 1/6 and so on up to 5/6 seconds.
		fps /= 2;
		int frameCount = Mathf.CeilToInt(fps * maxRange);
		return UnityEngine.Random.Range(0, frameCount) * (1f / fps);
	}
	private void OnDestroy()
	{
		walkSequence.Kill();
	}
}
