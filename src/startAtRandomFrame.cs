/*
 * At Start, restarts the current state of the chosen animator layer at a random normalized time,
 * so playback begins at a random point.
 */
using UnityEngine;

public class startAtRandomFrame : MonoBehaviour
{
	public int animationLayer;
    private void Start()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play(animator.GetCurrentAnimatorStateInfo(animationLayer).fullPathHash, -1, UnityEngine.Random.Range(0f, 1f));
    }
    private void Update()
    {
    }
}
