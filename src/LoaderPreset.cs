/// <summary>
/// Look of the loading screen. The int value indexes LoaderCanvas.setups, so the order must match
/// that array.
/// </summary>
public enum LoaderPreset
{
    COTTAGE,
    PORTAL,
    LAUNCHER
}
