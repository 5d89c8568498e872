/*
 * Serializable record of one game's score, best score and board cells, raising StateUpdate when
 * the score is set.
 */
using System;
using UnityEngine;

[Serializable]
public class GameState
{
    public event Action StateUpdate;

    [SerializeField]
    private int score;
    [SerializeField]
    private int topScore;
    [SerializeField]
    private int[] field = new int[0];

    public int Score
    {
        get
        {
            return score;
        }
        set
        {
            score = value;
            // The best score only rises: setting 40 and then 25 leaves topScore at 40.
            if (score > topScore)
                topScore = score;
            StateUpdate?.Invoke();
        }
    }
    public int TopScore
    {
        get
        {
            return topScore;
        }
    }

    public int[] GetField()
    {
        // Both GetField and SetField copy the array, so changing a returned or passed array leaves
        // the stored board untouched.
        return field.Clone() as int[];
    }

    public void SetField(int[] value)
    {
        field = value.Clone() as int[];
    }
}
