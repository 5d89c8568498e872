/*
 * Loops a sparkle forever. It fades in over 0.2 seconds, then drifts down 0.9 units over one
 * second while fading out over 0.8 seconds, stepped at 12 frames per second. Start hides the
 * sprite, builds the sequence and jumps it to a random start time.
 */
using DG.Tweening;
using UnityEngine;

public class onboarding_Sparkle : MonoBehaviour
{
	private Sequence sparkleSequence;

	private SpriteRenderer spriteRenderer;
	private float startY;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        startY = base.transform.position.y;
        TweenParams sparkleParams = new TweenParams().SetEase(EaseFactory.StopMotion(12, Ease.Linear)).SetAutoKill(autoKillOnCompletion: false).SetLoops(-1);
        sparkleSequence = DOTween.Sequence().Append(base.transform.DOMoveY(startY - 0.9f, 1f).SetEase(Ease.Linear))
            .Join(spriteRenderer.DOFade(0f, 0.8f).SetEase(Ease.Linear));
        sparkleSequence.Prepend(spriteRenderer.DOFade(1f, 0.2f).SetEase(Ease.Linear));
        sparkleSequence.SetAs(sparkleParams).Goto(jumpToRandomFrame(12, 1f), true);
    }
    private float jumpToRandomFrame(int fps, float maxRange)
	{
		// A halved fps of 6 gives 6 frames, so the start time is 0 to 5/6 seconds in steps of one
		// sixth.
		fps /= 2;
		int frameCount = Mathf.CeilToInt(fps * maxRange);
		return UnityEngine.Random.Range(0, frameCount) * (1f / fps);
	}
	private void OnDestroy()
	{
		sparkleSequence.Kill();
	}
}
