/*
 * After an update, checks each tableau and sends a 13-card run from its top to the first empty
 * foundation.
 */
using System.Collections.Generic;
namespace SolitaireEngine
{
    public class SolGame_spider : SolGame
    {
        public SolGame_spider()
        {
            Utility.Log("customized game spider");
        }

        // overrides

        public override void OnUpdate()
        {
            // spider auto removing stacks
            List<Tableau> tables = FindStacks<Tableau>();
            foreach (Tableau table in tables)
            {
                // Both checks must pass: the tableau holds at least 13 face-up cards, and the move
                // rule accepts the 13 cards from Count-13 to the top.
                if (table.CountOpenCards >= 13 && CanMove(table, table.Count - 13))
                {
                    List<Foundation> foundations = FindStacks<Foundation>();
                    foreach (Foundation foundation in foundations)
                        if (foundation.Count == 0)
                        {
                            EnqueueMoveAndBuild(table, table.Count - 13, foundation);
                            break; // break out of inner loop
                        }
                }
            }

        }
    }

}
