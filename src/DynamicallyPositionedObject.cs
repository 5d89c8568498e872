/*
 * Defines objects that a Decoration moves using per-item JSON data, and the serializable shape of
 * that data. DecorationCustomData holds one DynamicData per positioned object. Any coordinate
 * equal to -999 means "use the starting position". DynamicallyPositionedTransform records its
 * position at Start, applies coordinates in previewPosition, commits them in setPosition, and goes
 * back to the committed position in endPreview.
 */
using PlayFab.ClientModels;
using UnityEngine;

public abstract class DynamicallyPositionedObject : MonoBehaviour
{
    public abstract void setPosition(DynamicData data);
    public abstract void previewPosition(DynamicData data);
    public abstract void endPreview();
}

[System.Serializable]
public class DecorationCustomData
{
    public DynamicData[] dynamicPositionalData;
}

[System.Serializable]
public class DynamicData
{
    /// <summary>
    /// -999 is the value that previewPosition treats as "not given" on each axis.
    /// </summary>
    public float x = -999;
    public float y = -999;
    public float z = -999;
}


public class DynamicallyPositionedTransform : DynamicallyPositionedObject
{
    public Transform myTransform;
    private Vector3 originalPosition;
    private Vector3 lastPosition;

    private void Start()
    {
        // The fallback for any axis that the data leaves at -999.
        originalPosition = myTransform.position;
        lastPosition = myTransform.position;
    }

    public override void setPosition(DynamicData data)
    {
        previewPosition(data);
        // Recording the applied position here lets endPreview undo a preview back to the last
        // equipped layout instead of to the start.
        lastPosition = myTransform.position;
    }

    public override void previewPosition(DynamicData data)
    {
        float x;
        float y;
        float z;

        // Example: data (2, -999, -999) with a start of (0, 1, 5) puts the transform at (2, 1, 5).
        if (data.x == -999)
        {
            x = originalPosition.x;
        }
        else
        {
            x = data.x;
        }
        
        if (data.y == -999)
        {
            y = originalPosition.y;
        }
        else
        {
            y = data.y;
        }
        
        if (data.z == -999)
        {
            z = originalPosition.z;
        }
        else
        {
            z = data.z;
        }

        myTransform.position = new Vector3(x, y, z);
    }

    public override void endPreview()
    {
        myTransform.position = lastPosition;
    }
}
