using System;
using System.Collections.Generic;
using UnityEngine;
using SolitaireEngine;

/// <summary>
/// Adds Klondike-specific moves after the base solver step, including moves that would become
/// possible by dealing from the talon.
/// </summary>
public class KlondikeSolver : Solver
{
    public KlondikeSolver(SolGame g) : base(g) { SolverStepAfter += KlondikeSolverStep; }

    /// <summary>
    /// Order matters: both removal passes run after every add, so predicted moves are filtered for
    /// unproductive and duplicate entries too.
    /// </summary>
    public void KlondikeSolverStep(IntermediateSolverStacks intermediateSolverStacks)
    {
        List<Foundation> foundations = intermediateSolverStacks.foundations;
        List<Tableau> tableaus = intermediateSolverStacks.tableaus;
        List<Tableau> tableaus2 = intermediateSolverStacks.tableaus2;
        List<Waste> wastes = intermediateSolverStacks.wastes;
        List<Talon> talons = intermediateSolverStacks.talons;

        AddMovesFromWaste(foundations, tableaus2, wastes);

        AddPredictedMovesFromTalonAndWaste(foundations, tableaus, wastes, talons);

        RemoveUnproductiveKlondikeMoves();

        RemoveDuplicateMoves();
    }

    private void AddMovesFromWaste(List<Foundation> foundations, List<Tableau> tableaus2, List<Waste> wastes)
    {
        foreach (var waste in wastes)
        {
            if (waste.Count == 0) continue;

            // Only the top waste card is playable, so only index Count - 1 is checked against
            // tableaus and foundations.
            var target = CanBuildAt<Tableau>(waste, waste.Count - 1, tableaus2);
            if (target != null && waste[waste.Count - 1].open)
                AddMoveToList(waste, waste.Count - 1, target);

            var targetf = CanBuildAt<Foundation>(waste, waste.Count - 1, foundations);
            if (targetf != null && waste[waste.Count - 1].open)
                AddMoveToList(waste, waste.Count - 1, targetf);
        }
    }

    /*
     * Klondike:
     * Do not cycle cards from tableau to empty tableau. 
     * Do not move cards between tableaus when the card left behind matches the rank of the target's top card.
     */
    private void RemoveUnproductiveKlondikeMoves()
    {
        for (int mi = 0; mi < moves.Count;)
        {
            Move move = moves[mi];
            if (move.fromStack is Tableau && move.toStack is Tableau)
            {
                // The card that would be exposed under the moved run; null when the whole stack
                // moves.
                Card card = move.cardIndex > 0 ? move.fromStack[move.cardIndex - 1] : null;
                Card ocard = move.toStack.Count > 0 ? move.toStack.TopCard() : null;

                // Moving a whole tableau onto an empty tableau only shifts the run, so it is
                // dropped.
                if (card == null && ocard == null)
                {
                    moves.RemoveAt(mi);
                    continue;
                }
                else if(card != null && ocard != null && card.rank == ocard.rank && card.open)
                {
                    moves.RemoveAt(mi);
                    continue;
                }
            }
            mi++;
        }
    }

    private void AddPredictedMovesFromTalonAndWaste(List<Foundation> foundations, List<Tableau> tableaus, List<Waste> wastes, List<Talon> talons)
    {
        if (wastes.Count > 0 || talons.Count > 0)
        {
            // Both lists are indexed at 0 although the guard uses ||, so an empty waste or talon
            // list with a non-empty other would throw here.
            Waste waste = wastes[0];
            Talon talon = talons[0];
            int dealCount = talon.dealCount;

            // Considers the wastes first - Play the next card on to waste as if it existed.
            for (int i = dealCount - 1; i < waste.Count; i = wasteIterator(i, dealCount, waste.Count - 1))
            {
                AddPredictedMove(waste, i, tableaus, foundations);
            }

            // Considers the talons first - Play the next card on to waste as if it existed.
            for (int i = talon.Count - dealCount; i >= 0; i = talonIterator(i, dealCount))
            {
                AddPredictedMove(talon, i, tableaus, foundations);
            }

            if (talon.Count > 0)
            {
                // Now run the loop again if there are still cards in the talon, otherwise play the card on top of the waste if the talon is empty
                SolStack tempstack = CreateCombinedWasteAndTalon(waste, talon);
                for (int i = dealCount - 1; i < tempstack.Count; i = wasteIterator(i, dealCount, tempstack.Count - 1))
                {
                    AddPredictedMove(tempstack, i, tableaus, foundations, talon);
                }
            }
        }
    }

    /// <summary>
    /// Combines waste and talon into a single stack for prediction purposes.
    /// </summary>
    private static SolStack CreateCombinedWasteAndTalon(Waste waste, Talon talon)
    {
        // The prediction stack references the talon so resulting moves are attributed to dealing
        // from it.
        SolStack combined = new SolverPredictionSolStack(talon);
        for (int i = 0; i < waste.Count; i++)
            combined.AddCard(waste[i]);
        // Talon cards are appended in reverse, the order they would land on the waste.
        for (int i = talon.Count - 1; i >= 0; i--)
            combined.AddCard(talon[i]);
        return combined;
    }

    /// <summary>
    /// Adds all predicted possible moves.
    /// </summary>
    private void AddPredictedMove(SolStack cardStack, int i, List<Tableau> tableaus, List<Foundation> foundations, SolStack referencedStack = null)
    {
        referencedStack = referencedStack != null ? referencedStack : cardStack;
        // Wraps a single card in a prediction stack so it can be tested as a top card at index 0.
        SolStack targetStack = new SolverPredictionSolStack(referencedStack);
        Card card = cardStack[i];
        targetStack.AddCard(card);

        var target = CanBuildAt<Tableau>(targetStack, 0, tableaus);
        if (target != null)
            AddMoveToList(targetStack, 0, target);

        var targetFoundation = CanBuildAt<Foundation>(targetStack, 0, foundations);
        if (targetFoundation != null)
            AddMoveToList(targetStack, 0, targetFoundation);
    }

    /// <summary>
    /// For each predictive move in the move list, remove this move if there is an equal predictive move in the move list.
    /// </summary>
    private void RemoveDuplicateMoves()
    {
        for (int mi = 0; mi < moves.Count;)
        {
            Move move = moves[mi];
            bool duplicateMove = false;
            // Both members of an equal pair see each other, so each pass leaves only the last copy
            // of a set.
            foreach (var checkMove in moves)
            {
                if (move != checkMove && checkMove.Equals(move))
                {
                    duplicateMove = true;
                    break;
                }
            }

            // If a duplicate move has been found we remove this instance from the list, and do not increment the index.
            // (As a result the next element will shift to this same index and be processed in the next iteration).
            if (duplicateMove)
            {
                moves.RemoveAt(mi);
                continue;
            }
            mi++;
        }
    }

    /// <summary>
    /// Steps forward by dealCount but clamps to maxValue once, then passes beyond it so the loop
    /// ends.
    /// </summary>
    private int wasteIterator(int i, int dealCount, int maxValue)
    {
        if (i == maxValue || (i + dealCount) <= maxValue)
            i += dealCount;
        else if ((i + dealCount) > maxValue)
            i = maxValue;

        return i;
    }

    /// <summary>
    /// Mirror of wasteIterator: clamps to 0 once, then goes negative to stop the loop.
    /// </summary>
    private int talonIterator(int i, int dealCount)
    {
        if (i == 0 || (i - dealCount) >= 0)
            i -= dealCount;
        else if ((i - dealCount) < 0)
            i = 0;
        return i;
    }
}
