/*
 * On wake, activates exactly one of two canvases: the mobile one on a handheld device whose screen
 * diagonal is under 7 inches, and the desktop one otherwise.
 */
using UnityEngine;

public class CanvasPickerPerPlatform : MonoBehaviour
{
    public Canvas DesktopCanvas;
    public Canvas MobileCanvas;
    void Awake()
    {
        if (SystemInfo.deviceType == DeviceType.Handheld && DeviceDiagonalSizeInInches() < 7)
        {
            DesktopCanvas.gameObject.SetActive(false);
            MobileCanvas.gameObject.SetActive(true);
        }
        else
        {
            DesktopCanvas.gameObject.SetActive(true);
            MobileCanvas.gameObject.SetActive(false);
        }
    }

    private static float DeviceDiagonalSizeInInches()
    {
        // Screen size in pixels divided by dots per inch gives the width and height in inches,
        // then Pythagoras gives the diagonal.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
 
        return diagonalInches;
    }
}
