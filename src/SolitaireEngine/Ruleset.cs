namespace SolitaireEngine
{
    /// <summary>
    /// A stack's rule for moving, building, winning or dealing. The fields are switched on by name
    /// from the game file's rule words (Utility.ReflectObject); a rule with none set allows all.
    /// </summary>
    public class Ruleset
    {
        // anything
        public bool none;
        // moving and building
        public bool singleCardOnly, startBaseCard, startKing, emptyLinks, pairs;
        public bool ascending, descending, upOrDown, sameSuit, alternating;
        // winning: the stack holds 13 cards, or none
        public bool complete, clear;
        // dealing: every target stack holds a card
        public bool filled;

        bool IsRun(Stack s)
        {
            return (!ascending || s.IsAscendingRank()) && (!descending || s.IsDescendingRank())
                && (!upOrDown || s.IsAscendingOrDescendingRank()) && (!sameSuit || s.IsSameSuit())
                && (!alternating || s.IsAlternatingColors());
        }

        /// <summary>
        /// The links of a stack are its attachments: the stacks that cover it.
        /// </summary>
        static bool LinksEmpty(SolStack s)
        {
            return s.attachments.TrueForAll(a => a.Count == 0);
        }

        public bool EvaluateMove(Stack cards, SolStack from)
        {
            return !none && (!emptyLinks || LinksEmpty(from)) && IsRun(cards);
        }

        /// <summary>
        /// A single-card-only stack takes one card when empty and nothing on top of it.
        /// </summary>
        public bool EvaluateStart(Stack cards, Card baseCard)
        {
            if (none || pairs || (singleCardOnly && cards.Count != 1))
                return false;
            if (baseCard.rank != Rank.Unknown && cards[0].rank != baseCard.rank)
                return false;
            return (!startKing || cards[0].rank == Rank.King) && IsRun(cards);
        }

        /// <summary>
        /// cards is the target's top card followed by the incoming cards.
        /// </summary>
        public bool EvaluateBuild(Stack cards, SolStack to)
        {
            if (none || singleCardOnly || (emptyLinks && !LinksEmpty(to)))
                return false;
            if (pairs)
                return cards.Count == 2 && (int)cards[0].rank + (int)cards[1].rank == 13;
            return IsRun(cards);
        }

        public bool EvaluateWin(SolStack stack)
        {
            return (!clear || stack.Count == 0) && (!complete || stack.Count == 13);
        }

        public bool EvaluateDeal(Talon talon)
        {
            return !none && (!filled || talon.attachments.TrueForAll(a => a.Count > 0));
        }
    }
}
