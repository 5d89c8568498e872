using System.Collections.Generic;
using SolitaireEngine;

/// <summary>
/// Where each card's face is in a card-face sprite sheet: suit by suit (clubs, diamonds, spades,
/// hearts), ace to king; 53 is the empty-stack placeholder and 54 the card back.
/// </summary>
public class Cardset
{
    public const int Placeholder = 53, Back = 54;

    readonly Dictionary<string, int> indices = new Dictionary<string, int>();

    public void LoadIndices(string cardFace)
    {
        indices.Clear();
        Stack deck = new Stack();
        deck.AddDeck();
        for (int i = 0; i < deck.Count; i++)
            indices[deck[i].GetNotation()] = i;
    }

    public int GetIndex(Card card)
    {
        if (!card.open)
            return Back;
        return indices.TryGetValue(card.GetNotation(), out int i) ? i : Placeholder;
    }
}
