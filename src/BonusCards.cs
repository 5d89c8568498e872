/// <summary>
/// Whether TriPeaks bonus cards are in play.
/// </summary>
public enum BonusCards { OFF, ON }
