/*
 * Shows or hides the modal by activating or deactivating its own game object, and subclasses may
 * override either step.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicModal : MonoBehaviour
{
    public virtual void showModal()
    {
        gameObject.SetActive(true);
    }

    public virtual void hideModal()
    {
        gameObject.SetActive(false);
    }
}
