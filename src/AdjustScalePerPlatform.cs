/*
 * On wake, sets the x and y local scale of every listed object to the mobile value on a handheld
 * device with a screen diagonal under 7 inches, and to the desktop value on anything else. The z
 * scale is always set to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdjustScalePerPlatform : MonoBehaviour
{
    public List<GameObject> goToAdjust;
    public float mobileScale = 0.9f;
    public float desktopScale = 0.6f;
    private void Awake()
    {
        
        if (SystemInfo.deviceType == DeviceType.Handheld && DeviceDiagonalSizeInInches() < 7)
        {
            foreach (var go in goToAdjust)
            {
                go.transform.localScale = new Vector3(mobileScale, mobileScale, 1);
            }
        }
        else
        {
            foreach (var go in goToAdjust)
            {
                go.transform.localScale = new Vector3(desktopScale, desktopScale, 1);
            }
        }
    }

    private static float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        // Pixel counts over dots per inch give inches. For example, 1080x1920 at 440 dpi is about
        // 2.45 by 4.36 inches, a diagonal of about 5.0.
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
 
        return diagonalInches;
    }
}
