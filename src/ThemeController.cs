/*
 * Shares one inspector-set ThemePreset through a static Instance; any assignment, even of the same
 * preset, notifies subscribers with the new value.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds the current colour theme; setting it raises ThemeChanged.
/// </summary>
public class ThemeController : MonoBehaviour
{
    public static ThemeController Instance { get; private set; }

    public event Action<ThemePreset> ThemeChanged;

    [SerializeField]
    private ThemePreset currentTheme;

    public ThemePreset CurrentTheme
    {
        get
        {
            return currentTheme;
        }
        set
        {
            currentTheme = value;
            ThemeChanged?.Invoke(currentTheme);
        }
    }

    private void Awake()
    {
        // The last controller to wake replaces any earlier one.
        Instance = this;
    }
}
