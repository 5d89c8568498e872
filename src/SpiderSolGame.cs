/*
 * Tap-to-move for Spider: when autoplay fires for a stack, it finds the selected card, gathers the
 * tableaus that card can legally go to, and moves it to one of them, cycling to the next
 * destination on each repeated tap of the same card. The destination list is cached and rebuilt
 * only when a different card is tapped or refreshSpiderStacks is set, which happens on talon deals
 * and through the refresh methods that other code calls after undo, redo and new games.
 */
using SolitaireEngine;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spider logic
/// </summary>
public class SpiderSolGame : SolGame_spider
{
    /// <summary>
    /// Card of the previous tap; tapping a different card rebuilds the list and restarts the cycle
    /// at index 0.
    /// </summary>
    private Card spiderLastCardClicked = null;
    private int spiderTapMoveIndex = 0;
    /// <summary>
    /// Cached destinations in tap order: non-empty tableaus first, then at most one empty tableau,
    /// then possibly the card's own stack.
    /// </summary>
    private List<SolStack> spiderStacks = new List<SolStack>();
    /// <summary>
    /// Starts true so the first tap always builds the list.
    /// </summary>
    private bool refreshSpiderStacks = true;

    public SpiderSolGame() : base()
    {
        // Handle autoplay
        OnAutoPlayToFoundation += AutoPlayCard;
        OnTalonDeal += RefreshSpiderTapToMoveList;
    }

    /// <summary>
    /// Its arguments are not read; it only marks the cached destinations stale.
    /// </summary>
    public void ResetSpiderLastCardClicked(SolStack from, int cardIndex, SolStack to)
    {
        RefreshSpiderTapToMoveList();
    }
    public void RefreshSpiderTapToMoveList()
    {
        refreshSpiderStacks = true;
    }

    public void AutoPlayCard(SolStack stack)
    {
        // Stays -1 when no card in the stack is the selected instance, and then the tap does
        // nothing.
        int cardIndex = -1;
        for (int i = 0; i < stack.Count; i++)
        {
            if (stack[i].gameObject == CardComponent.SelectedInstance)
            {
                cardIndex = i;
                break;
            }
        }

        if (cardIndex >= 0)
        {
            if (refreshSpiderStacks || spiderLastCardClicked != stack[cardIndex])
            {
                var tableaus = FindStacks<Tableau>();
                var predictiveMoveList = new List<Move>();
                Stack stackCards = stack.CardsAt(cardIndex);

                foreach (var tableau in tableaus)
                {
                    if (CanBuild(tableau, stackCards, stack))
                    {
                        predictiveMoveList.Add(new Move() { fromStack = stack, cardIndex = cardIndex, toStack = tableau, moveType = Move.MoveType.Move });
                    }
                }

                // Draws a line from the card toward each candidate for 2 seconds, black for the
                // first 90% and red for the last 10%, ending at the target's top card or at the
                // stack itself when it is empty.
                foreach (var move in predictiveMoveList) {
                    Transform cardTransform = ((GameObject)move.fromStack[move.cardIndex].gameObject).transform;
                    Transform stackTransform = move.toStack.Count > 0 ? ((GameObject)move.toStack.TopCard().gameObject).transform : ((GameObject)move.toStack.gameObject).transform;
                    Debug.DrawLine(cardTransform.position, Vector3.Lerp(cardTransform.position, stackTransform.position, 0.9f), Color.black, 2f);
                    Debug.DrawLine(Vector3.Lerp(cardTransform.position, stackTransform.position, 0.9f), stackTransform.position, Color.red, 2f);
                }

                // Cache this list
                spiderStacks.Clear();
                foreach (var move in predictiveMoveList)
                {
                    spiderStacks.Add(move.toStack);
                }

                // Keep only the first empty stack, placed at the end of this list
                List<SolStack> emptyStacks = new List<SolStack>();
                // i only advances when nothing is removed, since RemoveAt shifts the next element
                // into slot i. Example: [empty A, B, empty C] leaves [B] with A and C set aside,
                // and then A is appended, giving [B, A].
                for (int i = 0; i < spiderStacks.Count;)
                {
                    if (spiderStacks[i].Count == 0)
                    {
                        emptyStacks.Add(spiderStacks[i]);
                        spiderStacks.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                if (emptyStacks.Count > 0)
                {
                    spiderStacks.Add(emptyStacks[0]);
                }

                if (spiderStacks.Count > 0)
                {
                    // The card in front of this multistack, if 1 rank greater, can be moved
                    if (cardIndex > 0 && (int)stack[cardIndex - 1].rank - (int)stack[cardIndex].rank == 1)
                    {
                        spiderStacks.Add(stack);
                    }
                }

                refreshSpiderStacks = false;
            }

            if (spiderStacks.Count > 0)
            {
                // A rebuilt list can be shorter than the cycle's place in it: the cycle starts again.
                if (spiderLastCardClicked != stack[cardIndex] || spiderTapMoveIndex >= spiderStacks.Count)
                {
                    spiderTapMoveIndex = 0;
                }

                Move move = new Move() { fromStack = stack, cardIndex = cardIndex, toStack = spiderStacks[spiderTapMoveIndex], moveType = Move.MoveType.Move };

                spiderLastCardClicked = stack[cardIndex];
                MoveAndBuild(stack, cardIndex, move.toStack);
                // Wraps modulo the list length: with 3 destinations, successive taps on the same
                // card go to entries 0, 1, 2, 0.
                spiderTapMoveIndex = (spiderTapMoveIndex + 1) % spiderStacks.Count;
            }
        }
    }
}
