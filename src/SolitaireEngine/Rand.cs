namespace SolitaireEngine
{
    /// <summary>
    /// Random numbers for shuffling; the same seed gives the same deal.
    /// </summary>
    public class Rand
    {
        public static Rand Instance = new Rand();

        readonly System.Random random;

        public Rand()
        {
            random = new System.Random();
        }

        public Rand(int seed)
        {
            random = new System.Random(seed);
        }

        public int Next()
        {
            return random.Next();
        }

        public int Next(int max)
        {
            return random.Next(max);
        }
    }
}
