namespace SolitaireEngine
{
    public enum Suit { Unknown, Clubs, Diamonds, Spades, Hearts }

    public enum Rank { Unknown, Ace, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten, Jack, Queen, King }

    public enum SuitColor { Unknown, Black, Red }

    /// <summary>
    /// A playing card. Notation is rank then suit, two characters ("KH", "TD"); a card made with
    /// no suit is the default card that out-of-range reads return.
    /// </summary>
    public class Card
    {
        const string Ranks = "?A23456789TJQK";
        const string Suits = "?CDSH";

        public Suit suit;
        public Rank rank;
        public bool open;
        public int delayAnimation;
        public object gameObject;

        public Card() { }

        public Card(Suit s, Rank r)
        {
            suit = s;
            rank = r;
        }

        public Card(string notation)
        {
            if (notation.Length != 2)
                return;
            rank = (Rank)System.Math.Max(0, Ranks.IndexOf(notation[0]));
            suit = (Suit)System.Math.Max(0, Suits.IndexOf(notation[1]));
        }

        /// <summary>
        /// Reads a GetHash value back, open flag included.
        /// </summary>
        public Card(int hash)
        {
            open = (hash & 1) == 1;
            rank = (Rank)((hash >> 1) & 15);
            suit = (Suit)(hash >> 5);
        }

        public int GetHash()
        {
            return ((int)suit << 5) | ((int)rank << 1) | (open ? 1 : 0);
        }

        public string GetNotation()
        {
            return "" + Ranks[(int)rank] + Suits[(int)suit];
        }

        public SuitColor GetColor()
        {
            if (suit == Suit.Unknown)
                return SuitColor.Unknown;
            return suit == Suit.Diamonds || suit == Suit.Hearts ? SuitColor.Red : SuitColor.Black;
        }
    }
}
