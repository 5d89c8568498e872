/// <summary>
/// Which solitaire is playing; the key of its cached board.
/// </summary>
public enum SolitaireGame { DEFAULT, KLONDIKE, SPIDER, TRIPEAKS, FREECELL, PYRAMID }
