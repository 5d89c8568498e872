/*
 * Keeps this RectTransform's anchors matched to the device safe area. It checks every frame but
 * rewrites the anchors only when the safe area rectangle changes.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour {

    RectTransform Panel;
    /// <summary>
    /// Starts as an empty rect, so the first Refresh in Awake applies any non-empty safe area.
    /// </summary>
    Rect LastSafeArea = new Rect(0, 0, 0, 0);

    void Awake() {
        Panel = GetComponent<RectTransform>();
        Refresh();
    }

    void Update() {
        Refresh();
    }

    void Refresh() {
        Rect safeArea = GetSafeArea();

        if (safeArea != LastSafeArea)
            ApplySafeArea(safeArea);
    }

    Rect GetSafeArea() {
        return Screen.safeArea;
    }

    void ApplySafeArea(Rect r) {
        LastSafeArea = r;

        // Convert safe area rectangle from absolute pixels to normalised anchor coordinates
        Vector2 anchorMin = r.position;
        Vector2 anchorMax = r.position + r.size;
        // For example, a safe area at (0, 100) sized 1080x2000 on a 1080x2200 screen gives
        // anchorMin of about (0, 0.045) and anchorMax of about (1, 0.955).
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        Panel.anchorMin = anchorMin;
        Panel.anchorMax = anchorMax;
    }
}
