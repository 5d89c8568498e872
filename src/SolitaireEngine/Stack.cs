/*
 * Holds cards in a list from bottom (index 0) to top (last), plus attached stacks and a position,
 * and offers building, shuffling, reading, removing and sequence checks. A read outside the list
 * returns a fresh Card instead of throwing. The multi-card readers and removers stop at the first
 * card whose suit is Unknown, which is how running past the top ends them. A Stack built from a
 * List<Card> keeps that list itself, while one built from another Stack copies the card references
 * into a new list.
 */
using System.Collections.Generic;
using System;

namespace SolitaireEngine
{
    public class Stack
    {
        public List<Card> cards;
        public object gameObject;
        public List<Stack> attachments;

        public float x, y;

        public Stack()
        {
            cards = new List<Card>();
            attachments = new List<Stack>();
        }
        public Stack(List<Card> cc)
        {
            cards = cc;
            attachments = new List<Stack>();
        }

        public Stack(Stack stack)
        {
            cards = new List<Card>();
            attachments = new List<Stack>();
            AddStack(stack);
        }

        public Stack(string nota)
        {
            cards = new List<Card>();
            attachments = new List<Stack>();
            AddNotation(nota);
        }

        // misc

        public int Count => cards.Count;

        public int CountOpenCards
        {
            get
            {
                int n = 0;
                foreach (Card card in cards)
                    if (card.open)
                        n++;
                return n;
            }
        }

        public void OpenTopCard()
        {
            // On an empty stack this opens the fresh Card that CardAt returns, not a card in the
            // stack.
            TopCard().open = true;
        }

        // add card(s)

        public void AddCard(string c)
        {
            AddNotation(c);
        }
        public void AddStack(string s)
        {
            AddNotation(s);
        }
        public void AddNotation(string nota)
        {
            // Tokens are split on single spaces and each becomes a Card, so two spaces in a row
            // pass an empty token to Card.
            string[] splits = nota.Split(new char[] { ' ' });

            foreach (string split in splits)
                AddCard(new Card(split));
        }
        public Card AddCard(Card c)
        {
            cards.Add(c);
            return c;
        }
        public Card AddCard(Suit s, Rank r)
        {
            Card card = new Card(s, r);
            cards.Add(card);
            return card;
        }
        public void AddSuit(Suit s)
        {
            // Ranks are made as 1 to 13 by casting i+1, so each suit is added from rank 1 upward.
            for (int i = 0; i < 13; i++)
                AddCard(s, (Rank)(i + 1));
        }

        public void AddDeck()
        {
            AddSuit(Suit.Clubs);
            AddSuit(Suit.Diamonds);
            AddSuit(Suit.Spades);
            AddSuit(Suit.Hearts);
        }

        public void AddStack(Stack s)
        {
            foreach (Card card in s.cards)
                AddCard(card);
        }

        // reindexing

        public void Clear()
        {
            cards.Clear();
        }

        public void Shuffle(Rand r = null)
        {
            if (r == null)
                r = Rand.Instance;
            int maxlen = cards.Count;
            List<Card> tmp = new List<Card>(cards);
            cards.Clear();

            // Each pass moves one randomly chosen card from the copy to the end of cards, and
            // maxlen limits the passes to the original count; the default source is Rand.Instance.
            while (tmp.Count > 0 && maxlen-- > 0)
            {
                int next = r.Next() % tmp.Count;
                Card card = tmp[next];
                cards.Add(card);
                tmp.Remove(card);
            }
        }

        // access card in stack

        public Card CardAt(int idx)
        {
            if (idx < 0 || idx >= cards.Count)
                return new Card();
            return cards[idx];
        }

        public Card this[int idx] => CardAt(idx);

        public Stack CardsAt(int idx)
        {
            return CardsAt(idx, -1);
        }

        public Stack CardsAt(int idx, int count)
        {
            // -1 means up to the top, and Count is enough cards from any index: with 5 cards,
            // CardsAt(2) returns cards 2, 3 and 4.
            if (count == -1)
                count = Count;

            List<Card> r = new List<Card>();

            while (count-- > 0)
            {
                Card card = CardAt(idx++);
                if (card.suit == Suit.Unknown)
                    break;
                r.Add(card);
            }

            return new Stack(r);
        }

        // remove cards

        public int FindCard(Card c)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                Card cd = cards[i];
                // Cards match on suit and rank only, so the first equal card is found, which need
                // not be the same object; -1 is returned when none matches.
                if (cd.suit == c.suit && cd.rank == c.rank)
                    return i;
            }
            return -1;
        }

        public Card RemoveCard(Card c)
        {
            return RemoveCardAt(FindCard(c));
        }
        public Card RemoveCardAt(int idx)
        {
            Card result = CardAt(idx);
            // An index out of range returns a fresh Card and leaves the list unchanged, so
            // RemoveCard for an absent card removes nothing.
            if (idx >= 0 && idx < cards.Count)
                cards.RemoveAt(idx);
            return result;
        }

        public Stack RemoveCardsAt(int idx)
        {
            return RemoveCardsAt(idx, -1);
        }

        public Stack RemoveCardsAt(int idx, int count)
        {
            if (count == -1)
                count = Count;

            List<Card> r = new List<Card>();

            while (count-- > 0)
            {
                // Removing at the same index again and again works because the list closes up: [a
                // b c d] with RemoveCardsAt(1) returns b c d in order.
                Card card = RemoveCardAt(idx);
                if (card.suit == Suit.Unknown)
                    break;
                r.Add(card);
            }
            return new Stack(r);
        }

        public Card TopCard()
        {
            return CardAt(Count - 1);
        }

        public Card PopCard()
        {
            // On an empty stack this reads a fresh Card at index -1 and removes nothing.
            int idx = Count - 1;
            Card card = CardAt(idx);
            RemoveCardAt(idx);
            return card;
        }

        public void MoveCards(int idx, Stack toStack)
        {
            // The cards from idx to the top keep their order and land on top of toStack.
            Stack cs = RemoveCardsAt(idx, Count);
            toStack.AddStack(cs);
        }

        // analyse

        public int CountCloseCards()
        {
            int n = 0;
            foreach (Card card in cards)
                if (!card.open)
                    n++;
            return n;
        }

        public bool IsAscendingRank()
        {
            // Rank.Unknown marks that no card has been seen yet, so empty and one-card stacks
            // pass; 3 4 5 is ascending, 3 5 is not.
            Rank last = Rank.Unknown;
            foreach (Card card in cards)
            {
                if (last != Rank.Unknown && last + 1 != card.rank)
                    return false;
                last = card.rank;
            }
            return true;
        }

        public bool IsDescendingRank()
        {
            Rank last = Rank.Unknown;
            foreach (Card card in cards)
            {
                if (last != Rank.Unknown && last - 1 != card.rank)
                    return false;
                last = card.rank;
            }
            return true;
        }

        public bool IsAscendingOrDescendingRank()
        {
            Rank last = Rank.Unknown;
            foreach (Card card in cards)
            {
                // Each neighbour must be one rank away in either direction, and the direction may
                // change, so 5 6 5 passes.
                if (last != Rank.Unknown && last - 1 != card.rank && last + 1 != card.rank)
                    return false;
                last = card.rank;
            }
            return true;
        }

        public bool IsSameSuit()
        {
            Suit last = Suit.Unknown;
            foreach (Card card in cards)
            {
                if (last != Suit.Unknown && last != card.suit)
                    return false;
                last = card.suit;
            }
            return true;
        }

        public bool IsSameRank()
        {
            Rank last = Rank.Unknown;
            foreach (Card card in cards)
            {
                if (last != Rank.Unknown && last != card.rank)
                    return false;
                last = card.rank;
            }
            return true;
        }

        public bool IsSameColor()
        {
            SuitColor last = SuitColor.Unknown;
            foreach (Card card in cards)
            {
                if (last != SuitColor.Unknown && last != card.GetColor())
                    return false;
                last = card.GetColor();
            }
            return true;
        }

        public bool IsAlternatingColors()
        {
            // Only neighbouring cards are compared, so red black red passes and red red fails.
            SuitColor last = SuitColor.Unknown;
            foreach (Card card in cards)
            {
                if (last != SuitColor.Unknown && last == card.GetColor())
                    return false;
                last = card.GetColor();
            }
            return true;
        }

        public string Print()
        {
            string e = "";
            foreach (Card c in cards)
            {
                if (e.Length > 0)
                    e += " ";
                // Face-down cards are printed as ?? so their identity doesn't appear in the text.
                if (c.open)
                    e += c.GetNotation();
                else
                    e += "??";
            }
            return e;

        }

    }
}
