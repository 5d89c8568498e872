/*
 * Adds FreeCell play to SolGame. CanMove records the source stack and card index in the move
 * field, and both free-cell methods take the source stack from that record, so CanMove must run
 * first. A run longer than one card is moved by parking its upper cards in empty cells and empty
 * tableaus, moving the bottom card, then bringing the parked cards back in reverse order. A click
 * sends a card to a foundation if it can, and otherwise to a free cell.
 */
using System.Collections.Generic;
namespace SolitaireEngine
{
    public class SolGame_freecell : SolGame
    {
        private Move move;

        public SolGame_freecell()
        {
            move = new Move();
            Utility.Log("customized game freecell");
        }

        // overrides

        public override bool CanMove(SolStack from, int index)
        {
            move.fromStack = from;
            move.cardIndex = index;
            return from.CanMove(index);
        }

        public List<SolStack> GetFreeCells()
        {
            List<SolStack> stacks = new List<SolStack>();
            // Empty cells and empty tableaus both count as places to park cards during a
            // multi-card move.
            List<Cell> cells = FindStacks<Cell>();
            foreach (Cell c in cells)
                if (c.Count == 0)
                    stacks.Add(c);
            List<Tableau> tables = FindStacks<Tableau>();
            foreach (Tableau c in tables)
                if (c.Count == 0)
                    stacks.Add(c);
            return stacks;
        }

        public override bool CanBuildWithFreecells(SolStack to, Stack stack, SolStack from)
        {
            if (to.CanBuild(stack))
                return true;
            if (from is Freecell)
                return false;

            int maxCards = GetFreeCells().Count;
            // Tries the longest run first: with 2 free places and 10 cards, i=2 tests cards 7 to
            // 9, then i=1 tests cards 8 and 9.
            for (int i = maxCards; i > 0; i--)
            {
                Stack tops = move.fromStack.CardsAt(move.fromStack.Count - 1 - i);
                if (CanBuild(to, tops, move.fromStack))
                    return true;
            }

            return false;
        }

        public override bool MoveAndBuildWithFreecells(SolStack from, int index, SolStack to)
        {
            List<SolStack> freeCells = GetFreeCells();
            // An empty target tableau is no place to park the run's cards.
            freeCells.Remove(to);
            // The run starts no lower than the card taken at index.
            int maxCards = System.Math.Min(freeCells.Count, move.fromStack.Count - 1 - index);
            for (int i = maxCards; i > 0; i--)
            {
                Stack tops = move.fromStack.CardsAt(move.fromStack.Count - 1 - i);
                if (CanBuild(to, tops, move.fromStack))
                {
                    // For a run x, y, z with z on top: z goes to freeCells[0] and y to
                    // freeCells[1], x goes to the target, then freeCells[1] and freeCells[0]
                    // return y and z, so the order is kept.
                    SaveState();

                    // Move to available free cells
                    for (int j = 0; j < tops.Count - 1; j++)
                        EnqueueMoveAndBuild(move.fromStack, move.fromStack.Count - 1 - j, freeCells[j]);

                    // Move to target Stack
                    EnqueueMoveAndBuild(move.fromStack, move.fromStack.Count - tops.Count, to);

                    // Move back to target Stack
                    for (int j = 0; j < tops.Count - 1; j++)
                        EnqueueMoveAndBuild(freeCells[tops.Count - 1 - j - 1], 0, to);

                    return false;
                }
            }
            return false;
        }

        public bool AutoPlayToFreeCell(SolStack s)
        {
            if (s is Freecell)
                return false;
            // Only the top card is offered, and it goes to the first Freecell whose build rule
            // accepts it.
            List<Freecell> cells = FindStacks<Freecell>();
            foreach (Freecell cell in cells)
            {
                Stack sTop = s.CardsAt(s.Count - 1);
                if (CanBuild(cell, sTop, s))
                {
                    MoveAndBuild(s, s.Count - 1, cell);
                    return true;
                }
            }
            return false;
        }

        public override bool OnClickCard(SolStack s)
        {
            // Won games and empty stacks ignore clicks; otherwise foundation play is tried before
            // a free cell.
            if (IsWon())
                return false;
            if (s.Count == 0)
                return false;
            if (AutoPlayToFoundation(s))
                return true;
            if (AutoPlayToFreeCell(s))
                return true;
            return false;
        }
    }
}
