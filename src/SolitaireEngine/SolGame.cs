using System;
using System.Collections.Generic;
using System.Globalization;

namespace SolitaireEngine
{
    /// <summary>
    /// A game on the stacks a GameInfo lays out: the deal, checked moves with undo and redo, a queue
    /// of moves played out one at a time, and the hooks and events the variants use.
    /// </summary>
    public class SolGame
    {
        public List<SolStack> stacks = new List<SolStack>();
        public Solver solver;
        public bool isLoss;
        public bool enablePointerUpCardSelection;

        // TriPeaks scoring
        public int score, combo, comboBonus, pyramidClearScore;
        public List<int> comboBonusCardLocations = new List<int>();
        public List<int> pyramidClearStacks = new List<int>();

        public event Action OnTalonDeal;
        public event Action<Move> OnBeforeWinCheck;
        public event Action OnNewSolGame;
        public event Func<bool> OnCheckGameOverCondition;
        public event Action<SolStack, int, SolStack> OnMoveAndBuild;
        public event Action<SolStack> OnAutoPlayToFoundation;
        public event Action OnQueuedMovesCompleted;

        GameInfo info;
        int moves;
        // The stack of the last CanMove call: the card a select hands to auto-play.
        SolStack lastAsked;
        readonly Queue<Move> queue = new Queue<Move>();
        readonly List<List<(Card card, bool open)>[]> undo = new List<List<(Card, bool)>[]>();
        readonly List<List<(Card card, bool open)>[]> redo = new List<List<(Card, bool)>[]>();

        public int Moves => moves;

        /// <summary>
        /// Makes the stacks of a game file: type, place, links (attachments), talon and foundation
        /// settings, and the four rule strings.
        /// </summary>
        public void Init(GameInfo gameInfo)
        {
            info = gameInfo;
            stacks.Clear();
            foreach (GameInfo.StackInfo si in info.stacks)
            {
                SolStack s = (SolStack)Activator.CreateInstance(Type.GetType("SolitaireEngine." + si.type));
                s.id = stacks.Count;
                s.x = float.Parse(si.Get("x", "0"), CultureInfo.InvariantCulture);
                s.y = float.Parse(si.Get("y", "0"), CultureInfo.InvariantCulture);
                Utility.ReflectObject(s.moveRule, si.Get("move", null));
                Utility.ReflectObject(s.buildRule, si.Get("build", null));
                Utility.ReflectObject(s.winRule, si.Get("win", null));
                Utility.ReflectObject(s.dealRule, si.Get("deal", null));
                if (s is Talon talon)
                {
                    talon.dealCount = int.Parse(si.Get("dealcount", "1"));
                    talon.maxRedeals = int.Parse(si.Get("maxredeals", "-1"));
                }
                if (s is Foundation foundation)
                    foundation.baseRank = (Rank)int.Parse(si.Get("baserank", "0"));
                stacks.Add(s);
            }
            for (int i = 0; i < stacks.Count; i++)
                foreach (int link in Numbers(info.stacks[i].Get("links", "")))
                    stacks[i].attachments.Add(stacks[link]);
            comboBonus = int.Parse(info.Get("combobonus", "0"));
            pyramidClearScore = int.Parse(info.Get("pyramidclearscore", "0"));
            pyramidClearStacks = Numbers(info.Get("pyramidclearstacks", ""));
        }

        static List<int> Numbers(string list)
        {
            List<int> r = new List<int>();
            foreach (string n in list.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                r.Add(int.Parse(n));
            return r;
        }

        /// <summary>
        /// Shuffles the file's deck ("deck SUITS COPIES") with the seed (0: any deal), gives each
        /// stack its closed then open cards, and leaves the rest face down on the talon.
        /// </summary>
        public void NewGame(int seed = 0)
        {
            string[] deckInfo = info.Get("deck", "CDSH 1").Split(' ');
            Stack deck = new Stack();
            for (int n = int.Parse(deckInfo[1]); n > 0; n--)
                foreach (char s in deckInfo[0])
                    deck.AddSuit(new Card("A" + s).suit);
            deck.Shuffle(seed == 0 ? new Rand() : new Rand(seed));

            foreach (SolStack s in stacks)
                s.Init(this);
            for (int i = 0; i < stacks.Count; i++)
            {
                int closed = int.Parse(info.stacks[i].Get("closed", "0"));
                int open = int.Parse(info.stacks[i].Get("open", "0"));
                for (int k = 0; k < closed + open; k++)
                    stacks[i].AddCard(deck.PopCard()).open = k >= closed;
            }
            Talon talon = FindStack<Talon>();
            while (talon != null && deck.Count > 0)
                talon.AddCard(deck.PopCard());
            OpenTopCards();

            moves = score = combo = 0;
            isLoss = false;
            queue.Clear();
            undo.Clear();
            redo.Clear();
            if (OnNewSolGame != null) OnNewSolGame();
        }

        // stacks

        public List<T> FindStacks<T>() where T : SolStack
        {
            List<T> r = new List<T>();
            foreach (SolStack s in stacks)
                if (s is T t)
                    r.Add(t);
            return r;
        }

        public T FindStack<T>() where T : SolStack
        {
            foreach (SolStack s in stacks)
                if (s is T t)
                    return t;
            return null;
        }

        // checks

        public virtual bool CanMove(SolStack from, int index)
        {
            lastAsked = from;
            return from.CanMove(index);
        }

        public bool CanBuild(SolStack to, Stack cards, SolStack from)
        {
            return cards.Count > 0 && to.CanBuild(cards);
        }

        public virtual bool CanBuildWithFreecells(SolStack to, Stack cards, SolStack from)
        {
            return false;
        }

        public virtual bool MoveAndBuildWithFreecells(SolStack from, int index, SolStack to)
        {
            return false;
        }

        public bool IsWon()
        {
            return stacks.Count > 0 && stacks.TrueForAll(s => s.CheckWin());
        }

        public bool IsLoss()
        {
            return isLoss;
        }

        // moves

        /// <summary>
        /// Moves the cards from index up onto to when both rules allow it. A stack whose move rule
        /// is single-card-only gives more than one card only through the free-cell hooks.
        /// </summary>
        public bool MoveAndBuild(SolStack from, int index, SolStack to)
        {
            if (!CanMove(from, index))
                return false;
            Stack cards = from.CardsAt(index);
            if ((cards.Count == 1 || !from.moveRule.singleCardOnly) && CanBuild(to, cards, from))
            {
                SaveState();
                moves++;
                DoMove(from, index, to);
                return true;
            }
            if (CanBuildWithFreecells(to, cards, from))
            {
                int queued = queue.Count;
                MoveAndBuildWithFreecells(from, index, to);
                if (queue.Count > queued)
                    moves++;
            }
            return false;
        }

        void DoMove(SolStack from, int index, SolStack to)
        {
            from.MoveCards(index, to);
            OpenTopCards();
            if (OnMoveAndBuild != null) OnMoveAndBuild(from, index, to);
            if (OnBeforeWinCheck != null) OnBeforeWinCheck(new Move { fromStack = from, cardIndex = index, toStack = to });
            CheckGameOver();
        }

        /// <summary>
        /// A top card turns face up once no linked stack covers it; talon cards stay closed.
        /// </summary>
        void OpenTopCards()
        {
            foreach (SolStack s in stacks)
                if (!(s is Talon) && s.Count > 0 && s.attachments.TrueForAll(a => a.Count == 0))
                    s.OpenTopCard();
        }

        /// <summary>
        /// Asks the variant whether the game is lost once no talon can deal any more; a locked talon
        /// (the tutorial's) still can.
        /// </summary>
        void CheckGameOver()
        {
            if (OnCheckGameOverCondition != null && !IsWon() && !FindStacks<Talon>().Exists(t => t.CanDeal() || !t.talonDealEnabled))
                OnCheckGameOverCondition();
        }

        public bool ReshuffleAndDeal()
        {
            Talon talon = FindStack<Talon>();
            if (talon == null || !talon.CanDeal())
                return false;
            SaveState();
            moves++;
            combo = 0;
            talon.ReshuffleAndDeal();
            if (OnTalonDeal != null) OnTalonDeal();
            CheckGameOver();
            return true;
        }

        public void IncrementMoveCount()
        {
            moves++;
        }

        // queued moves: played later, unchecked, without their own undo step

        public void EnqueueMoveAndBuild(SolStack from, int index, SolStack to)
        {
            queue.Enqueue(new Move { fromStack = from, cardIndex = index, toStack = to });
        }

        public bool HasQueuedMoves()
        {
            return queue.Count > 0;
        }

        public bool PlayQueuedMove()
        {
            if (queue.Count == 0)
                return false;
            Move m = queue.Dequeue();
            DoMove(m.fromStack, m.cardIndex, m.toStack);
            if (queue.Count == 0 && OnQueuedMovesCompleted != null)
                OnQueuedMovesCompleted();
            return true;
        }

        // undo

        List<(Card card, bool open)>[] Snapshot()
        {
            return stacks.ConvertAll(s => s.cards.ConvertAll(c => (c, c.open))).ToArray();
        }

        void Restore(List<List<(Card card, bool open)>[]> from, List<List<(Card card, bool open)>[]> to)
        {
            to.Add(Snapshot());
            List<(Card card, bool open)>[] state = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            for (int i = 0; i < stacks.Count; i++)
            {
                stacks[i].cards.Clear();
                foreach ((Card card, bool open) in state[i])
                {
                    card.open = open;
                    stacks[i].cards.Add(card);
                }
            }
        }

        public void SaveState()
        {
            undo.Add(Snapshot());
            redo.Clear();
        }

        public bool Undo()
        {
            if (undo.Count == 0)
                return false;
            Restore(undo, redo);
            return true;
        }

        public bool Redo()
        {
            if (redo.Count == 0)
                return false;
            Restore(redo, undo);
            return true;
        }

        // taps

        /// <summary>
        /// The variant's tap logic when it has subscribed, otherwise the top card to the first
        /// foundation that takes it. True when a move was made.
        /// </summary>
        public bool AutoPlayToFoundation(SolStack s)
        {
            int before = moves;
            if (OnAutoPlayToFoundation != null)
                OnAutoPlayToFoundation(s);
            else
                foreach (Foundation f in FindStacks<Foundation>())
                    if (MoveAndBuild(s, s.Count - 1, f))
                        break;
            return moves != before;
        }

        public virtual bool OnClickCard(SolStack s)
        {
            return AutoPlayToFoundation(s);
        }

        /// <summary>
        /// A card was selected (after CanMove on its stack): its stack gets the tap logic.
        /// </summary>
        public void OnSelectCard()
        {
            if (lastAsked != null)
                AutoPlayToFoundation(lastAsked);
        }

        public virtual void OnUpdate() { }

        public virtual void setClickVariables(float maxTime, bool canDoubleClick) { }

        /// <summary>
        /// Queues an open ace on top of a stack to an empty foundation that takes it.
        /// </summary>
        public void AceToFoundationMove()
        {
            if (HasQueuedMoves())
                return;
            foreach (SolStack s in stacks)
                if (!(s is Foundation) && s.Count > 0 && s.TopCard().open && s.TopCard().rank == Rank.Ace)
                    foreach (Foundation f in FindStacks<Foundation>())
                        if (f.Count == 0 && CanBuild(f, s.CardsAt(s.Count - 1), s))
                        {
                            EnqueueMoveAndBuild(s, s.Count - 1, f);
                            return;
                        }
        }

        /// <summary>
        /// Once talon and waste are empty and every card is open, queues one tableau card to a
        /// foundation.
        /// </summary>
        public void KlondikeAutoCompleteMove()
        {
            if (HasQueuedMoves() || IsWon())
                return;
            foreach (SolStack s in stacks)
                if (((s is Talon || s is Waste) && s.Count > 0) || s.CountCloseCards() > 0)
                    return;
            foreach (Tableau t in FindStacks<Tableau>())
                foreach (Foundation f in FindStacks<Foundation>())
                    if (t.Count > 0 && CanBuild(f, t.CardsAt(t.Count - 1), t))
                    {
                        EnqueueMoveAndBuild(t, t.Count - 1, f);
                        return;
                    }
        }
    }
}
