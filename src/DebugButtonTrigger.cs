using UnityEngine;
using UnityEngine.UI;

public class DebugButtonTrigger : MonoBehaviour
{
    public GameObject DebugButton;
    int mobileTouches;
    int mobileTouchThreshold = 7;
    bool touchRegistered;


    void Update()
    {
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            // Left Alt + Left Shift + D shows the button; the same modifiers with G hide it.
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.LeftShift))
            {
                DebugButton.SetActive(true);
            }
            else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.G) && Input.GetKey(KeyCode.LeftShift))
            {
                DebugButton.SetActive(false);
            }
        }
        else if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            // There will be 4 touches - the above touch, the 2 finger wide swipe area and the 2 finger tall swipe area. Because of that we need to use a little math to switch case number of touches.
            if (Input.touchCount >= 4)
            {
                if (!touchRegistered)
                {
                    mobileTouches++;
                    if (mobileTouches >= mobileTouchThreshold)
                    {
                        DebugButton.SetActive(!DebugButton.activeInHierarchy);
                        mobileTouches = 0;
                    }
                }
                touchRegistered = true;
            }
            else if (Input.touchCount == 2)
            {
                touchRegistered = false;
            }
        }
    }
}
