/*
 * Loads the sprite set for a solitaire table and returns it with a Cardset index table built from
 * the same face sheet name. The player's saved "cardset" choice overrides the inspector index,
 * that index picks one sprite from the card back sheet for slots 53 and 54, and a non-blank
 * placeholder path then replaces slot 53 alone. An empty cardFace is rewritten to "cardFace", so
 * later calls keep that value.
 */
using SolitaireEngine;
using UnityEngine;

public class SolitaireCardDesignSelector : MonoBehaviour
{
    [Tooltip("Used to replace the \"shadow\" sprite, often used for empty tableaus/foundations. Klondike/Spider uses: \"Images/TriPeaks/cardsets/cardplacement\"")]
    public string replaceShadowPlaceholder = "Images/TriPeaks/cardsets/cardplacement";

    [Tooltip("The sprite index in the cardReverse spritesheet used for the card back design. Default: 0")]
    public int cardsetIndex = 0;

    [Tooltip("Defaults to \"cardFace\". This field is usually empty")]
    public string cardFace = "";

    public void LoadCardDesigns(SolitaireComponent solitaireComponent, out Sprite[] sprites, out Cardset spriteIndices)
    {
        // The card set the player chose (SolitaireCardsetSelector) picks the back design.
        cardsetIndex = PlayerPrefs.GetInt("cardset", cardsetIndex);
        if (cardFace == "")
        {
            cardFace = "cardFace";
        }

        sprites = Resources.LoadAll<Sprite>("Images/TriPeaks/cardsets/" + cardFace);
        Sprite[] reverseSheet = Resources.LoadAll<Sprite>("Images/TriPeaks/cardsets/cardReverse");
        // The face sheet must hold at least 55 sprites and cardsetIndex must fall inside the back
        // sheet, or these assignments throw.
        sprites[53] = reverseSheet[cardsetIndex];
        sprites[54] = reverseSheet[cardsetIndex];

        // A blank or whitespace-only path leaves slot 53 showing the chosen back.
        if (!string.IsNullOrWhiteSpace(replaceShadowPlaceholder))
        {
            sprites[53] = Resources.Load(replaceShadowPlaceholder, typeof(Sprite)) as Sprite;
        }

        spriteIndices = new Cardset();
        spriteIndices.LoadIndices(cardFace);
    }
}
