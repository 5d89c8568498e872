/// <summary>
/// Where the fix dialog's arrow points. The int value picks the entry of FixDialog.arrowOptions,
/// so the order must match that list.
/// </summary>
public enum Direction
{
    Up,
    Down,
    Left,
    Right
}
