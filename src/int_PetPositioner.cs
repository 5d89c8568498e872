/*
 * Moves this object to the first listed Y position at Start, keeping its X and Z. The list needs
 * at least one entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class int_PetPositioner : MonoBehaviour
{
    public List<float> PetYPositions;
    private Vector3 startPos;
    private void Start()
    {
        ApplyCurrentState(0);
    }
    private void ApplyCurrentState(int index)
    {
        startPos = base.transform.position;
        startPos.y = PetYPositions[index];
        base.transform.position = startPos;
    }
}
