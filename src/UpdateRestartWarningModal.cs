/*
 * Holds references to a warning modal's texts and buttons and shows or hides it by toggling its
 * GameObject; it sets no text and adds no listeners itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateRestartWarningModal : MonoBehaviour {
    public Text title;
    public Text message;
    public Button acceptButton;
    public Button cancelButton;
    public Text acceptButtonText;
    public Text cancelButtonText;

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
