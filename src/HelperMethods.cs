/*
 * Extension helpers that list a game object's direct children or destroy all children of a
 * transform.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class HelperMethods
{
    public static List<GameObject> GetChildren(this GameObject go)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in go.transform)
        {
            children.Add(child.gameObject);
        }
        return children;
    }

    public static Transform DestroyAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            // Destroy is deferred to the end of the frame, so it is fine to destroy children
            // during this loop, but they still exist until then.
            UnityEngine.Object.Destroy(child.gameObject);
        }
        return transform;
    }
}
