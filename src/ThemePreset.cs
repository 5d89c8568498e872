/*
 * Asset holding one theme: its price and the colors that SetThemeColor and SetCameraColor apply.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ThemePreset", menuName = "Theme Preset")]
public class ThemePreset : ScriptableObject
{
    public Price price;
    public Color[] spriteColors;
    public Color[] spriteColorsAlt;
    public Color emptyColor;
    public Color fieldColor;
    public Color text;
    public Color background;
}
