/*
 * Defines the stack kinds of a solitaire layout on top of Stack. Each SolStack carries four
 * Rulesets that decide whether cards may leave it, be built onto it, win or be dealt, plus display
 * settings such as showCards and orientation. Init binds a stack to its game and empties it. Talon
 * deals to its attachments and redeals from a single attachment, counted against maxRedeals where
 * -1 means no limit; Foundation adds a base rank, and the rest only change display defaults.
 */
using System.Collections.Generic;

namespace SolitaireEngine
{
    public class SolStack : Stack
    {
        public SolGame game;
        public StackOrientation orientation;
        public int id;
        public int showCards;
        public bool noPlaceholder;
        public bool autofill;
        public bool hidden;

        // rules
        public Ruleset buildRule;
        public Ruleset moveRule;
        public Ruleset winRule;
        public Ruleset dealRule;

        public SolStack()
        {
            buildRule = new Ruleset();
            moveRule = new Ruleset();
            winRule = new Ruleset();
            dealRule = new Ruleset();
            orientation = StackOrientation.Vertical;

            showCards = -1; 
            noPlaceholder = false;
        }

        public virtual void Init(SolGame g)
        {
            game = g;
            Clear();
        }

        public virtual bool CanMove(int index)
        {
            // A face-down card can't be moved; otherwise moveRule judges the run from index to the
            // top, or only the card at index when singleCardOnly is set.
            if (!CardAt(index).open) return false;
            int moveCards = -1;
            if (moveRule.singleCardOnly) moveCards = 1;
            return moveRule.EvaluateMove(CardsAt(index, moveCards), this);
        }

        public virtual bool CanBuild(Stack stack)
        {
            // On an empty stack the start rule sees the incoming cards and a base card: a blank
            // Card, or a Clubs card of baseRank for a Foundation with startBaseCard.
            if (Count == 0)
            {
                Card baseCard = new Card();
                if (this is Foundation && buildRule.startBaseCard)
                    baseCard = new Card(Suit.Clubs, ((Foundation)this).baseRank);
                return buildRule.EvaluateStart(stack, baseCard);
            }
            Card card = TopCard();
            if (!card.open) return false;
            // The build rule judges the current top card followed by the incoming cards as one
            // sequence, and it runs only when that top card is face up.
            Stack test = new Stack();
            test.AddCard(card);
            test.AddStack(stack);
            return buildRule.EvaluateBuild(test, this);
        }

        public virtual bool CheckWin()
        {
            return winRule.EvaluateWin(this);
        }
    }

    public class Talon : SolStack
    {
        public int reshuffleCount;
        public int maxRedeals = -1;
        public int dealCount = 1;
        public bool talonDealEnabled = true;

        public Talon()
        {
            showCards = 1;
        }

        public override void Init(SolGame g)
        {
            base.Init(g);
            reshuffleCount = 0;
            if (maxRedeals == 0)
            {
                noPlaceholder = true;
                maxRedeals = 0;
            }

        }

        public virtual bool CanDeal()
        {
            if (!talonDealEnabled)
                return false;
            if (!dealRule.EvaluateDeal(this))
                return false;
            // Dealing is allowed while cards remain. An empty talon may redeal while
            // reshuffleCount is below maxRedeals, or always when maxRedeals is -1. With no
            // attachments it never deals.
            if (attachments.Count > 0 && Count > 0)
                return true;
            if (attachments.Count > 0 && (reshuffleCount < maxRedeals || maxRedeals == -1))
                return true;
            return false;
        }

        public virtual void ReshuffleAndDeal()
        {
            if (Count == 0)
            {
                // reshuffle
                Utility.Log("Reshuffle");
                // Cards come back only when there is exactly one attachment. They are popped from
                // its top and turned face down, so a waste A B C with C on top returns as C B A,
                // with A on the talon's top.
                if (attachments.Count == 1)
                {
                    Stack a = attachments[0];
                    while (a.Count > 0)
                    {
                        Card card = a.PopCard();
                        card.open = false;
                        AddCard(card);
                    }
                }

                reshuffleCount++;
            }
            else
            {
                // deal
                Utility.Log("Deal");
                int delay = 0;
                // Up to dealCount cards go face up to each attachment in turn, with the animation
                // delay rising by 10 per card: dealCount 3 to one attachment gives 0, 10 and 20.
                foreach (SolStack dest in attachments)
                    for (int i = 0; i < dealCount && Count > 0; i++)
                    {
                        Card popCard = PopCard();
                        popCard.open = true;
                        popCard.delayAnimation = delay;
                        dest.AddCard(popCard);
                        delay += 10;
                    }
            }
        }
    }

    public class Foundation : SolStack
    {
        public Rank baseRank;
        public Foundation()
        {
            showCards = 1;
        }
    }

    public class Waste : SolStack
    {
        public Waste()
        {
            showCards = 3;
            orientation = StackOrientation.Horizontal;
        }
    }

    public class Discard : SolStack
    {
        // this could hold all the cards that are discarded.
        // we could use it to show some nice animations.
        public Discard()
        {
            showCards = 1;
        }
    }

    public class Tableau : SolStack
    {
        public Tableau()
        {
        }
    }

    public class Reserve : SolStack
    {
        public Reserve()
        {
            orientation = StackOrientation.Horizontal;
        }
    }

    public class Cell : SolStack
    {
        public Cell()
        {
            showCards = 1;
        }
    }

    public class Freecell : Cell
    {
        public Freecell() { }
    }

}
