/// <summary>
/// Shows the game's top score instead of its score, reusing ScoreCounter's bindings.
/// </summary>
public class TopScoreCounter : ScoreCounter
{
    protected override int Value => currentGameState.TopScore;
}
