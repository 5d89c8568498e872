/*
 * Holds per-fix inspector settings: thumbnail, arrow direction, button and dialog text, and camera
 * and dialog positions with separate mobile values.
 */
using UnityEngine;

public class FixSettings : MonoBehaviour
{

    public fixDialogThumbnailOptions thumbnail;
    public Direction arrowDirection;
    public string buttonText;
    [TextArea(3, 5)]
    public string fixDialogText;
    public Vector3 cameraPosition;
    public Vector3 mobileCameraPosition;
    public Vector3 dialogPosition;
    public Vector3 mobileDialogPosition;
}
