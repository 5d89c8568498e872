/*
 * Asset that lists the theme presets as one array.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "ThemesCollection", menuName = "Themes Collection")]
public class ThemesCollection : ScriptableObject
{
    public ThemePreset[] themes;
}
