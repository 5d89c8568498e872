/*
 * After each base solver step, and only while the running game is TriPeaks, it tests the top card
 * of every stack against the stack at index 29 and lists a move for each stack that can build
 * there with an open card.
 */
using SolitaireEngine;

public class TripeaksSolver : Solver
{
    public TripeaksSolver(SolGame g) : base(g) { SolverStepAfter += TripeaksSolverStep; }

    public void TripeaksSolverStep(Solver.IntermediateSolverStacks intermediateSolverStacks)
    {
        if (SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS)
        {
            foreach (SolStack stack in game.stacks)
            {
                Stack stackCards = stack.CardsAt((stack.Count - 1));
                if (game.CanBuild(game.stacks[29], stackCards, stack) && stackCards.CountOpenCards > 0)
                {
                    AddMoveToList(stack, 0, game.stacks[29]);
                }
            }
        }
    }
}
