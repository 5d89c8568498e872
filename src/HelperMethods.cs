using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class HelperMethods
{
    /// <summary>
    /// Copies the direct children only, not grandchildren, so the list stays valid while the
    /// hierarchy is changed.
    /// </summary>
    public static List<GameObject> GetChildren(this GameObject go)
    {
        List<GameObject> list = new List<GameObject>();
        foreach (object obj in go.transform)
        {
            Transform transform = (Transform)obj;
            list.Add(transform.gameObject);
        }
        return list;
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the children still count as present until
    /// then. Returns the same transform so calls can be chained.
    /// </summary>
    public static Transform DestroyAllChildren(this Transform transform)
    {
        foreach (object obj in transform)
        {
            Transform transform2 = (Transform)obj;
            UnityEngine.Object.Destroy(transform2.gameObject);
        }
        return transform;
    }
}
