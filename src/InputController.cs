/*
 * Static Left, Right and Down events that subclasses raise through the protected helpers, so
 * listeners need no reference to any input component.
 */
using System;
using UnityEngine;

public abstract class InputController : MonoBehaviour
{
    public static event Action Left, Right, Down;
    protected static void OnLeft()
    {
        Left?.Invoke();
    }
    protected static void OnRight()
    {
        Right?.Invoke();
    }
    protected static void OnDown()
    {
        Down?.Invoke();
    }
}
