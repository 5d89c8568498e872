/*
 * Fires the Animator's Play trigger whenever the assigned GameController raises NoPath, and
 * unsubscribes when destroyed.
 */
using UnityEngine;

public class NoPathWarning : MonoBehaviour
{
    public GameController gameController;

    private void Start()
    {
        gameController.NoPath += OnNoPath;
    }

    private void OnDestroy()
    {
        gameController.NoPath -= OnNoPath;
    }

    private void OnNoPath()
    {
        GetComponent<Animator>().SetTrigger("Play");
    }
}
