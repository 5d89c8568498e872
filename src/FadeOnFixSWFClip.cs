/*
 * Fades a SwfClip's tint out and back in when the fadeOutAmbient and fadeInAmbient events fire.
 * Start initializes DOTween and subscribes both handlers, and OnDestroy removes them. Each fade
 * tweens from the current tint to white at alpha 0 or 1 over duration seconds.
 */
using DG.Tweening;
using FTRuntime;
using UnityEngine;

public class FadeOnFixSWFClip : MonoBehaviour
{
	public SwfClip mySWFClip;

	public float duration = 0.5f;
    private void Start()
    {
        DG.Tweening.DOTween.Init();
        EventManager.instance.AddEventListener("fadeOutAmbient", fadeOutEvent);
        EventManager.instance.AddEventListener("fadeInAmbient", fadeInEvent);
    }
    private void fadeOutEvent(object e)
    {
        DOTween.To(() => mySWFClip.tint, x => mySWFClip.tint = x, new Color(1f, 1f, 1f, 0f), duration);
    }
    private void fadeInEvent(object e)
    {
        DOTween.To(() => mySWFClip.tint, x => mySWFClip.tint = x, new Color(1f, 1f, 1f, 1f), duration);
    }
    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("fadeOutAmbient", fadeOutEvent);
        EventManager.instance.RemoveEventListener("fadeInAmbient", fadeInEvent);
    }
}
