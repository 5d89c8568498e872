/*
 * Extends GameState with two more serialized arrays, figure ids and figure rotations. Each is
 * copied on both get and set, so outside code cannot change the saved state in place.
 */
using System;
using UnityEngine;

[Serializable]
public class GameState1010 : GameState
{
    [SerializeField]
    private int[] figures = new int[0];
    [SerializeField]
    private float[] figureRotations = new float[0];

    public void SetFigures(int[] value)
    {
        figures = value.Clone() as int[];
    }

    public int[] GetFigures()
    {
        return figures.Clone() as int[];
    }

    public void SetFigureRotations(float[] value)
    {
        figureRotations = value.Clone() as float[];
    }

    public float[] GetFigureRotations()
    {
        return figureRotations.Clone() as float[];
    }
}
