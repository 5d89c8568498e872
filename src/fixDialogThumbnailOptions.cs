/// <summary>
/// Picture shown in the fix dialog. The int value indexes FixDialog.thumbnailOptions, so the order
/// must match that list.
/// </summary>
public enum fixDialogThumbnailOptions
{
    Repair,
    Clean,
    Paint
}
