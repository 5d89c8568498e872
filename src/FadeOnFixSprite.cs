/*
 * Fades a SpriteRenderer out or in over duration seconds when the fadeOutAmbient and fadeInAmbient
 * events fire. It subscribes in Start and unsubscribes in OnDestroy. DOFade changes only alpha, so
 * the sprite's color channels keep their values.
 */
using DG.Tweening;
using UnityEngine;

public class FadeOnFixSprite : MonoBehaviour
{
	public SpriteRenderer mySprite;

	public float duration = 0.5f;
    private void Start()
    {
        DG.Tweening.DOTween.Init();
        EventManager.instance.AddEventListener("fadeOutAmbient", fadeOutEvent);
        EventManager.instance.AddEventListener("fadeInAmbient", fadeInEvent);
    }
    private void fadeOutEvent(object e)
    {
        mySprite.DOFade(0f, duration);
    }
    private void fadeInEvent(object e)
    {
        mySprite.DOFade(1f, duration);
    }
    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("fadeOutAmbient", fadeOutEvent);
        EventManager.instance.RemoveEventListener("fadeInAmbient", fadeInEvent);
    }
}
