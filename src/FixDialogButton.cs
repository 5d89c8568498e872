/*
 * A tappable marker for one broken decoration. onClick dispatches "showFixDialog" with its cleanup
 * helper, fix settings, decoration ID and own GameObject, which FixDialog uses to fill itself in.
 * It then scrolls the camera to the position chosen by SetCameraPos: the mobile position on
 * handhelds under 7 inches diagonal, and the regular one otherwise. showButton and hideButton only
 * toggle the GameObject.
 */
using UnityEngine;

public class FixDialogButton : MonoBehaviour
{
    public CleanupHelper cleanupHelper;
    public FixSettings decorationFixSettings;
    public string fixedDecorationId;
    private Vector3 cameraPosition;
    public ScrollingSceneCamera scrollingCamera;

    void Start()
    {
        // The camera target is computed once here. Call SetCameraPos again if the settings or the
        // screen change.
        SetCameraPos();
    }

    public void SetCameraPos()
    {
        if (SystemInfo.deviceType == DeviceType.Handheld && DeviceDiagonalSizeInInches() < 7)
        {
            cameraPosition = decorationFixSettings.mobileCameraPosition;
        }
        else
        {
            cameraPosition = decorationFixSettings.cameraPosition;
        }
    }

    public void onClick()
    {
        EventManager.instance.DispatchEvent("showFixDialog", new ShowFixDialogEventData()
        {
            cleanupHelper = cleanupHelper,
            decorationFixSettings = decorationFixSettings,
            decorationID = fixedDecorationId,
            fixButton = this.gameObject
        });

        // The scroll is skipped when no camera is assigned, but the dialog event is still sent.
        if (scrollingCamera != null)
        {
            scrollingCamera.ScrollTo(cameraPosition, 0.35f, ScrollingSceneCamera.ScrollType.EaseOut);
        }
    }

    public void showButton()
    {
        gameObject.SetActive(true);
    }

    public void hideButton()
    {
        gameObject.SetActive(false);
    }

    private static float DeviceDiagonalSizeInInches()
    {
        float screenWidthInches = Screen.width / Screen.dpi;
        float screenHeightInches = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidthInches, 2) + Mathf.Pow(screenHeightInches, 2));
        return diagonalInches;
    }
}
