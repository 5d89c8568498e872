/// <summary>
/// The "completedPuzzle" cloud script's answer; field names must match its keys.
/// </summary>
public struct PuzzleCompletedStats
{
    public int currentVC;
    public int moneyAwarded;
    public int playerEarnedPoints;
    public int pointGoalPointCap;
    public int firstCompletionBonus;
    public int timerMinutesRemaining;
    public int bonusAmount;
}
