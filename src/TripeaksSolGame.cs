/*
 * TriPeaks rules on top of SolGame: it installs TripeaksSolver, autoplays a stack's top card onto
 * the stack at index 29 when the build is allowed, scores each move with a growing combo, picks
 * one random bonus location per new game, and flags a loss when the solver finds no moves.
 */
using System;
using System.Collections.Generic;
using SolitaireEngine;
using UnityEngine;

public class TripeaksSolGame : SolGame
{
    public TripeaksSolGame() : base()
    {
        solver = new TripeaksSolver(this);

        // Handle autoplay
        OnAutoPlayToFoundation += AutoPlayCard;
        OnBeforeWinCheck += ComboCheck;
        OnNewSolGame += SelectNewBonusCardLocation;
        OnCheckGameOverCondition += GameOverCheck;
    }

    private void AutoPlayCard(SolStack stack)
    {
        // Only the top card, at Count - 1, is ever tried.
        Stack stackCards = stack.CardsAt((stack.Count - 1));
        if (CanBuild(stacks[29], stackCards, stack))
        {
            MoveAndBuild(stack, (stack.Count - 1), stacks[29]);
        }
    }

    private void ComboCheck(Move m)
    {
        // A move from the bonus location while bonus cards are on adds comboBonus to the combo
        // before scoring.
        if (comboBonusCardLocations.Contains(m.fromStack.id) && SolitaireComponent.bonusCardsStatus == BonusCards.ON)
        {
            combo += comboBonus;
        }

        // Each move scores 1 + combo, then combo grows by one: starting at 0, moves score 1, 2, 3.
        // With comboBonus 5 and combo 2, a bonus move scores 8 and leaves combo at 8.
        score += (1 + combo);
        combo++;

        if (pyramidClearStacks.Contains(m.fromStack.id))
        {
            score += pyramidClearScore;
        }
    }

    private void SelectNewBonusCardLocation()
    {
        comboBonusCardLocations.Clear();
        // Unity's integer Range excludes its maximum, so the location is 1 to 18.
        comboBonusCardLocations.Add(UnityEngine.Random.Range(1, 19));
    }

    private bool GameOverCheck()
    {
        if (solver.FindMoves().Count == 0)
        {
            Utility.Log("You out of moves!");
            isLoss = true;
            return true;
        }
        return false;
    }
}
