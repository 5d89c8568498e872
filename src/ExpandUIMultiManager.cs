/*
 * Holds an Inspector-assigned array of ExpandUI menus, with no behaviour of its own.
 */
using UnityEngine;

public class ExpandUIMultiManager : MonoBehaviour
{
    public ExpandUI[] expandUIs;
}
