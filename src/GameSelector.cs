using TMPro;
using UnityEngine;

/// <summary>
/// The pastime game scene's game-over text and point-goal results modal.
/// </summary>
public class GameSelector : MonoBehaviour
{
    public TMP_Text gameOverMessage;
    public PointGoalGameResultModalManager pointGoalModal;
}
