/*
 * Colors a UI Graphic from the current theme, choosing the preset color by colorType, and recolors
 * it whenever the theme changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class SetThemeColor : MonoBehaviour
{
    private enum ColorType
    {
        Text,
        Background,
        Field,
        Label,
        Sprite,
        Empty,
    }

    [SerializeField]
    private ColorType colorType;
    /// <summary>
    /// Used only by the Sprite color type.
    /// </summary>
    [SerializeField]
    private int index;

    private void UpdateColor(ThemePreset theme)
    {
        var graphic = GetComponent<Graphic>();

        switch (colorType)
        {
            case ColorType.Text:
            // The preset has no label color of its own; a label takes the text color.
            case ColorType.Label:
                graphic.color = theme.text;
                break;
            case ColorType.Background:
                graphic.color = theme.background;
                break;
            case ColorType.Field:
                graphic.color = theme.fieldColor;
                break;
            case ColorType.Sprite:
                // The index is clamped into the array, so with five sprite colors an index of 7
                // uses the last color and -2 uses the first; the array must hold at least one
                // color.
                graphic.color = theme.spriteColors[Mathf.Clamp(index, 0, theme.spriteColors.Length - 1)];
                break;
            case ColorType.Empty:
                graphic.color = theme.emptyColor;
                break;
            default:
                // Reached only for a colorType value outside the declared members.
                throw new ArgumentOutOfRangeException();
        }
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
