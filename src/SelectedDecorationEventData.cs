/*
 * Event payload classes. DecorationManager reads decoration and contextMenuPosition from
 * SelectedDecorationEventData.
 */
using UnityEngine;

public class SelectedDecorationEventData
{
    public Decoration decoration;
    public Vector3 cameraPosition;
    public GameObject button;
    public Vector3 contextMenuPosition;
}

public class DecorationSetupHelperEvent
{
    public string decorationClass;
}
