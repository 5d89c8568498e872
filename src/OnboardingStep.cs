/*
 * On each enable, moves this step's RectTransform to mobileAnchoredPosition when
 * AdjustPositionForMobile is set and the device is a handheld with a screen diagonal under 7
 * inches.
 */
using UnityEngine;

public class OnboardingStep : MonoBehaviour
{
    [SerializeField] private Vector2 mobileAnchoredPosition = default;
    public bool AdjustPositionForMobile;
    public bool UseInvisibleOverlay;

    private void OnEnable()
    {
        if (SystemInfo.deviceType == DeviceType.Handheld && AdjustPositionForMobile && SystemInfo.deviceType == DeviceType.Handheld && DeviceDiagonalSizeInInches() < 7f)
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition = mobileAnchoredPosition;
        }
    }

    /// <summary>
    /// Pixel size divided by dpi gives inches. For example, 1080×2340 at 400 dpi gives 2.7 and
    /// 5.85, a diagonal of about 6.44, so the mobile position applies.
    /// </summary>
    private static float DeviceDiagonalSizeInInches()
    {
        var screenWidth = Screen.width / Screen.dpi;
        var screenHeight = Screen.height / Screen.dpi;

        return Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
    }
}
