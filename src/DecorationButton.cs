/*
 * Sends a "selectedDecoration" event describing its decoration, a camera target, a context-menu
 * position and its own GameObject, then scrolls the scene camera to that target over 0.35 seconds
 * when scrolling is enabled. On handheld devices whose screen diagonal is under 7 inches, the
 * mobile positions replace the defaults before the event is sent.
 */
using UnityEngine;

public class DecorationButton : MonoBehaviour
{
    public Decoration decoration;
    public Vector3 cameraScrollPosition;
    public Vector3 mobileCameraScrollPosition;
    public Vector3 contextMenuPosition;
    public Vector3 mobileContextMenuPosition;
    private ScrollingSceneCamera scrollingCamera;
    public bool enableCameraScrolling = false;

    void Start()
    {
        scrollingCamera = FindObjectOfType<ScrollingSceneCamera>();
    }

    public void SelectDecoration()
    {
        if (SystemInfo.deviceType == DeviceType.Handheld &&
            DeviceDiagonalSizeInInches() < 7f)
        {
            // This overwrites the fields themselves, so after the first small-screen selection the
            // default values are gone for this component.
            contextMenuPosition = mobileContextMenuPosition;
            cameraScrollPosition = mobileCameraScrollPosition;
        }
        EventManager.instance.DispatchEvent("selectedDecoration", 
            new SelectedDecorationEventData()
            { 
                decoration = decoration, 
                cameraPosition = cameraScrollPosition, 
                contextMenuPosition = contextMenuPosition, 
                button = gameObject 
            });
        if (scrollingCamera != null && enableCameraScrolling)
        {
            scrollingCamera.ScrollTo(cameraScrollPosition, 0.35f, ScrollingSceneCamera.ScrollType.EaseOut);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    static float DeviceDiagonalSizeInInches()
    {
        // Pixels divided by dots per inch give inches; e.g. 1080x1920 at 440 dpi is about 2.45 by
        // 4.36 inches, a 5.0-inch diagonal.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        return Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
    }
}
