using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using TMPro;

public class WritingDeskButtonsPerPlatform : MonoBehaviour
{
    public GameObject SendButton;
    public RectTransform ShareButton;
    public TMP_Text OnboardingModalText;

    Vector2 MobilePos = new Vector2(165,0);
    string MobileOnboardingText = "Use the share button to send your message via your preferred application.";

    // Start is called before the first frame update
    void Start()
    {
        // On handheld devices the send button is removed and the share button moves to (165, 0) to
        // take its place. Other devices keep the scene layout.
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            SendButton.SetActive(false);
            ShareButton.anchoredPosition = MobilePos;
            //The modal text should be changed depending on where the valid actions are
            OnboardingModalText.text = MobileOnboardingText;
        }
    }
}
