/*
 * Converts the game's stacks to and from a line-based text form, held in a file or a string. Each
 * data line reads "TypeName: cards" for the next stack in list order. The cards are
 * comma-separated integer hashes, or short notations after a "###Notation readable" line. Blank
 * lines and other "#" lines are skipped.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;

public class SolitaireStateManager : MonoBehaviour
{

    public SolitaireComponent solitairegame;

    // Parses the lines read from a file and loads it into the game.
    public void LoadBoardStateFromFile(string filePath){
        string[] lines = File.ReadAllLines(filePath);
        LoadBoardStateFromTextLines(lines);
    }
    
    public void LoadBoardStateFromText(string text){
        // Drops carriage returns so CRLF and LF text split into the same lines.
        string[] lines = text.Replace("\r", "").Split('\n');
        LoadBoardStateFromTextLines(lines);
    }

    public void LoadBoardStateFromTextLines(string[] lines){
        int stackIndex = 0;
        bool hashedNotation = true;

        foreach (var line in lines)
        {
            if (string.IsNullOrEmpty(line))
            {
				// Empty line; ignore it.
                continue;
            }
            if (line.StartsWith("#", StringComparison.Ordinal))
            {
                // A comment.
                if (line.StartsWith("###Notation", StringComparison.Ordinal))
                {
                    // Only "hashed" and "readable" change the mode, and only for the lines that
                    // follow. Any other value keeps the current mode, which starts as hashed.
                    string notation = line.Substring("###Notation".Length).Trim();
                    switch (notation)
                    {
                        case "hashed":
                            hashedNotation = true;
                            break;
                        case "readable":
                            hashedNotation = false;
                            break;
                    }
                }
                continue;
            }
            const string delimiter = ": ";
            // Empty pieces are discarded, so a line with nothing after the delimiter yields one
            // piece and throws. An empty stack has to be written as EMPTY.
            string[] splitLine = line.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
            if (splitLine.Length != 2)
            {
                throw new Exception($"Failed line split. Expected 2 entries, got {splitLine.Length}");
            }

            string expectedStackTypeName = splitLine[0];
            // Lines are matched to stacks by position: the n-th data line fills stacks[n], and the
            // name is only checked against it. Stacks after the last data line keep their cards.
            SolitaireEngine.SolStack stack = solitairegame.game.stacks[stackIndex];
            if (stack.GetType().Name != expectedStackTypeName)
            {
                throw new Exception($"Type mismatch. Expected {stack.GetType().Name}, but got {expectedStackTypeName}");
            }

            if (splitLine[1] != "EMPTY")
            {
                string[] cardsInStack = splitLine[1].Split(',');
                // If a later card fails to parse, the exception leaves this stack holding only the
                // cards before it, and earlier stacks already replaced.
                stack.Clear();
                for (int i = 0; i < cardsInStack.Length; i++)
                {
                    if (hashedNotation)
                    {
                        var card = new SolitaireEngine.Card(int.Parse(cardsInStack[i]));

                        stack.AddCard(card);
                    }
                    else
                    {

                        var cardNotation = cardsInStack[i];
                        // Accepts two or three characters. A three-character entry without a
                        // leading '?' is passed whole to the Card constructor.
                        if (cardNotation.Length != 2 && cardNotation.Length != 3) {
                            throw new Exception($"Notation format incorrect. Expected 2 or 3 chars, but got {cardNotation.Length} chars.");
                        } else {
                            var cardIsOpen = true;

                            // For example, "?xy" becomes "xy" face down, while "xy" alone stays
                            // face up.
                            if (cardNotation.Length == 3 && cardNotation[0] == '?') {
                                cardNotation = cardNotation.Substring(1); //To remove the '?'.
                                cardIsOpen = false;
                            }
                            var card = new SolitaireEngine.Card(cardNotation);
                            card.open = cardIsOpen;
                            stack.AddCard(card);
                        }
                    }
                }
            }
            else
            {
                // EMPTY still consumes a line, so the next line fills the next stack.
                stack.Clear();
            }

            stackIndex++;

        }

        // Called once, after every listed stack has been refilled.
        solitairegame.Recalculate();
    }

    public void SaveBoardStateToFile(string filePath, bool readableMode = false){
        string boardString = SaveBoardStateToText(readableMode);
        File.WriteAllText(filePath, boardString);
    }
    
    /// <summary>
    /// Hashed output writes no header, because the loader already defaults to hashed.
    /// </summary>
    public string SaveBoardStateToText(bool readableMode = false){
        StringBuilder builder = new StringBuilder();
        if (readableMode) {
            builder.AppendLine("###Notation readable");
        }
        // Counts the cards written in the current stack and resets for each line. Incrementing
        // before the Count check gives a 3-card stack commas after only its first and second
        // cards.
        int cardIndex = 0;
        foreach (var stack in solitairegame.game.stacks)
        {
            builder.Append(stack.GetType().Name + ": ");
            foreach (var card in stack.cards)
            {
                if (!readableMode) {
                    builder.Append(card.GetHash());    
                }
                else {
                    // The '?' prefix lets the loader restore the card face down.
                    if (!card.open) {
                        builder.Append('?');
                    }
                    builder.Append(card.GetNotation());
                }
                
                // Adds comma only if this is not the last card in this stack.
                if (++cardIndex < stack.Count)
                {
                    builder.Append(",");
                }
            }

            if (stack.Count == 0)
            {
                // Needed because the loader rejects a line with nothing after the delimiter.
                builder.Append("EMPTY");
            }

            builder.AppendLine();
            cardIndex = 0;
        }

        return builder.ToString();
    }

}
