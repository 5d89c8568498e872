/*
 * Sets this object's animator to a random speed between minimumSpeed and maximumSpeed, once, at
 * Start.
 */
using UnityEngine;

public class playAtRandomSpeed : MonoBehaviour
{
	public float minimumSpeed = 1f;

	public float maximumSpeed = 1f;
    private void Start()
    {
        Animator animator = GetComponent<Animator>();
        animator.speed = UnityEngine.Random.Range(minimumSpeed, maximumSpeed);
    }
    private void Update()
    {
    }
}
