/// <summary>
/// The "completedWordGamePuzzle" cloud script's answer; field names must match its keys.
/// </summary>
public struct WordGameCompletedStats
{
    public int currentVC;
    public int moneyAwarded;
    public int playerEarnedPoints;
    public int pointGoalPointCap;
    public int firstCompletionBonus;
    public int timerMinutesRemaining;
    public int bonusAmount;
    public int hintBonus;
}
