/*
 * A SolStack with default rules that also holds a link to another SolStack, set at construction.
 */
namespace SolitaireEngine
{
    public class SolverPredictionSolStack : SolStack
    {
        public SolStack referencedStack;
        public SolverPredictionSolStack(SolStack referencedStack) : base()
        {
            this.referencedStack = referencedStack;
        }
    }

}
