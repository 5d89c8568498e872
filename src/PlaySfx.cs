/*
 * Plays the assigned AudioSource at a random pitch between minPitch and maxPitch, automatically
 * each time the object is enabled if playOnAwake is set.
 */
using UnityEngine;

public class PlaySfx : MonoBehaviour
{
    public AudioSource source;
    public float minPitch = 1;
    public float maxPitch = 1;
    public bool playOnAwake = true;

    private void OnEnable()
    {
        if(playOnAwake)
        {
            Play();
        }
    }

    public void Play()
    {
        // With the default bounds of 1 and 1 the pitch is always exactly 1.
        source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
        source.Play();
    }
}
