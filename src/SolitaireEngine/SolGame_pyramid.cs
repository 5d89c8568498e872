/*
 * Applies pyramid rules after each click. Cells that pass an emptyLinks check are discarded when
 * their ranks sum to 13, and a King on top of the waste is discarded.
 */
using System.Collections.Generic;
namespace SolitaireEngine
{
    public class SolGame_pyramid : SolGame
    {
        public SolGame_pyramid()
        {
            Utility.Log("customized game pairing");
        }

        // overrides

        public override bool OnClickCard(SolStack s)
        {
            OnUpdate();
            return false;
        }

        public override void OnUpdate()
        {
            Ruleset checkCell = new Ruleset();
            checkCell.emptyLinks = true;
            Discard discard = FindStack<Discard>();

            List<Cell> cells = FindStacks<Cell>();
            foreach (Cell cell in cells)
            {
                if (checkCell.EvaluateMove(new Stack(), cell))
                {
                    int counter = 0;
                    foreach (Card card in cell.cards)
                        counter += (int)card.rank;
                    // With ranks numbered 1 to 13 as AddSuit creates them, a 6 and a 7 total 13,
                    // and so does a single King; index 0 moves the whole cell.
                    if (counter == 13)
                        EnqueueMoveAndBuild(cell, 0, discard);
                }
            }

            Waste waste = FindStack<Waste>();
            if (waste != null)
            {
                Card topCard = waste.TopCard();
                if (topCard.rank == Rank.King)
                    EnqueueMoveAndBuild(waste, waste.Count - 1, discard);
            }
        }
    }
}
