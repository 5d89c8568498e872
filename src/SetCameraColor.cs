/*
 * Keeps the camera's background color equal to the current theme's background, applying it on
 * Start and on every theme change until destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SetCameraColor : MonoBehaviour
{
    private void UpdateColor(ThemePreset theme)
    {
        GetComponent<Camera>().backgroundColor = theme.background;
    }

    private void Start()
    {
        UpdateColor(ThemeController.Instance.CurrentTheme);
        ThemeController.Instance.ThemeChanged += UpdateColor;
    }

    private void OnDestroy()
    {
        ThemeController.Instance.ThemeChanged -= UpdateColor;
    }
}
