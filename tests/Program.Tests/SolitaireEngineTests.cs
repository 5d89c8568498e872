/*
 * Exercises the solitaire engine on small hand-laid boards. Each test loads a game definition text
 * from the Resources folder beside the test binary and deals it with a seed. It then usually wipes
 * that deal, lays chosen open cards on stack ids, and calls moves, undo, the solvers or the state
 * manager before checking the result. Game builds and deals, Lay replaces the whole layout, and
 * Board flattens every stack's card hashes into one string so two layouts can be compared. Lay
 * must come after Game, because it throws away whatever NewGame dealt.
 */
using System;
using System.IO;
using System.Linq;
using SolitaireEngine;
using Xunit;

namespace Program.Tests
{
    public class SolitaireEngineTests : EngineTest
    {
        static T Game<T>(string file, int seed = 1) where T : SolGame, new()
        {
            T game = new T();
            game.Init(new GameInfo(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", file + ".txt"))));
            game.NewGame(seed);
            return game;
        }

        /// <summary>Empties every stack, then lays open cards ("KS QH") on the given stack ids.</summary>
        static void Lay(SolGame game, params (int id, string cards)[] stacks)
        {
            // Every stack is cleared first, so any stack not named ends up empty, talon and waste
            // included; that way a test controls exactly which moves exist.
            game.stacks.ForEach(s => s.Clear());
            foreach (var (id, cards) in stacks)
            {
                game.stacks[id].AddNotation(cards);
                // Laid cards are forced face up; a test that needs a face-down card closes it
                // afterwards, as the undo test does.
                game.stacks[id].cards.ForEach(c => c.open = true);
            }
        }

        /// <summary>
        /// Stacks are joined with '|' and cards with ',', so an empty stack keeps its slot: moving
        /// a card between stacks changes the string even though the same cards are on the board.
        /// </summary>
        static string Board(SolGame game) => string.Join("|", game.stacks.Select(s => string.Join(",", s.cards.Select(c => c.GetHash()))));

        // Klondike ids: 0 talon, 1 waste, 2-5 foundations, 6-12 tableaus.
        [Fact]
        public void KlondikeDealsTheSameFromASeedAndBuildsDownInAlternatingColours()
        {
            var game = Game<SolGame>("Games/Klondike", 42);
            Assert.Equal(Board(game), Board(Game<SolGame>("Games/Klondike", 42)));
            Assert.NotEqual(Board(game), Board(Game<SolGame>("Games/Klondike", 43)));
            // The 24 talon cards plus 1+2+…+7 = 28 tableau cards make 52; waste and foundations
            // start empty.
            Assert.Equal(new[] { 24, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7 }, game.stacks.Select(s => s.Count));
            Assert.Equal(7, game.stacks.Count(s => s.CountOpenCards == 1 && s.TopCard().open));

            // The black queen is tried first, so the rejected move must leave stack 6 as it was
            // for the red queen to land on KS.
            Lay(game, (6, "KS"), (7, "QC"), (8, "QH"));
            Assert.False(game.MoveAndBuild(game.stacks[7], 0, game.stacks[6]));
            Assert.True(game.MoveAndBuild(game.stacks[8], 0, game.stacks[6]));
            Assert.Equal("KS QH", game.stacks[6].Print());
        }

        [Fact]
        public void TalonDrawsThreeToTheWasteAndRedealsInItsOrder()
        {
            var game = Game<SolGame>("Games/Klondike");
            Talon talon = game.FindStack<Talon>();
            Waste waste = game.FindStack<Waste>();
            // The talon order is captured before any draw so the redeal can be checked against it
            // card by card.
            string first = string.Join(" ", talon.cards.Select(c => c.GetNotation()));
            Assert.True(game.ReshuffleAndDeal());
            // One deal takes three cards: 24 becomes 21, and all three arrive open on the waste.
            Assert.Equal((21, 3, 3), (talon.Count, waste.Count, waste.CountOpenCards));
            while (talon.Count > 0) game.ReshuffleAndDeal();
            // With the talon empty, this call does not draw; it turns the waste back into a talon
            // of 24 face-down cards in the original order.
            Assert.True(game.ReshuffleAndDeal());
            Assert.Equal((24, 0, 0), (talon.Count, waste.Count, talon.CountOpenCards));
            Assert.Equal(first, string.Join(" ", talon.cards.Select(c => c.GetNotation())));
        }

        [Fact]
        public void SpiderSendsAFullRunToAFoundation()
        {
            // ids: 0 talon, 1-8 foundations, 9-18 tableaus
            var game = Game<SolGame_spider>("Games/Spider1Suit");
            // The thirteen cards K down to A sit on a 5S, so only the full run should leave for
            // foundation 1, and the 5S stays behind.
            Lay(game, (9, "5S KS QS JS TS 9S 8S 7S 6S 5S 4S 3S 2S AS"));
            // Lay does not move the run itself; OnUpdate queues it and PlayQueuedMove performs it,
            // after which nothing is left queued.
            game.OnUpdate();
            Assert.True(game.PlayQueuedMove());
            Assert.Equal((13, "5S"), (game.stacks[1].Count, game.stacks[9].Print()));
            Assert.False(game.HasQueuedMoves());
        }

        [Fact]
        public void FreeCellMovesARunThroughFreeCellsAsOneUndoStep()
        {
            // ids: 0-3 free cells, 4-7 foundations, 8-15 tableaus; only two spaces are left
            var game = Game<SolGame_freecell>("Games/FreeCell");
            // Cells 2 and 3 are taken and no column is empty, so the three-card run can reach TC
            // only by passing two cards through cells 0 and 1.
            Lay(game, (2, "2C"), (3, "2D"), (8, "9H 8S 7D"), (9, "TC"), (10, "KH"), (11, "KD"), (12, "KS"), (13, "KC"), (14, "QD"), (15, "QS"));
            string before = Board(game);
            // MoveAndBuild returns false here but queues the single steps; draining the queue
            // finishes the run on stack 9 and leaves cell 0 and column 8 empty.
            Assert.False(game.MoveAndBuild(game.stacks[8], 0, game.stacks[9]));
            while (game.PlayQueuedMove()) { }
            Assert.Equal(("TC 9H 8S 7D", 0, 0), (game.stacks[9].Print(), game.stacks[0].Count, game.stacks[8].Count));
            // One Undo takes back the whole queued sequence, not just its last step.
            Assert.True(game.Undo());
            Assert.Equal(before, Board(game));

            // With three cells full, only one space is left, which is too few for three cards, so
            // nothing is queued.
            Lay(game, (0, "2C"), (1, "2D"), (2, "2S"), (8, "9H 8S 7D"), (9, "TC"), (10, "KH"), (11, "KD"), (12, "KS"), (13, "KC"), (14, "QD"), (15, "QS"));
            game.MoveAndBuild(game.stacks[8], 0, game.stacks[9]);
            Assert.False(game.HasQueuedMoves());

            // cells full, two empty columns: the run goes to the first, parked on the other
            Lay(game, (0, "2C"), (1, "2D"), (2, "2S"), (3, "2H"), (8, "KC 8S 7D"), (11, "KH"), (12, "KD"), (13, "KS"), (14, "QD"), (15, "QS"));
            game.MoveAndBuild(game.stacks[8], 1, game.stacks[9]);
            while (game.PlayQueuedMove()) { }
            // KC stays behind because the move started at card index 1, and column 10 ends empty
            // again after serving as the parking space.
            Assert.Equal(("KC", "8S 7D", 0), (game.stacks[8].Print(), game.stacks[9].Print(), game.stacks[10].Count));

            // two free cells: a run taken below the top of a longer one moves alone
            Lay(game, (2, "2S"), (3, "2H"), (8, "9H 8S 7D 6C"), (10, "KC"), (11, "KH"), (12, "KD"), (13, "KS"), (14, "QD"), (15, "QS"));
            // Index 2 selects 7D 6C; with cells 0 and 1 free, the pair reaches empty column 9
            // while 9H 8S stays.
            game.MoveAndBuild(game.stacks[8], 2, game.stacks[9]);
            while (game.PlayQueuedMove()) { }
            Assert.Equal(("9H 8S", "7D 6C"), (game.stacks[8].Print(), game.stacks[9].Print()));
        }

        [Fact]
        public void PyramidDiscardsAnUncoveredPairOfThirteen()
        {
            // ids: 0-27 cells (21-27 the uncovered bottom row), 28 talon, 29 waste, 30 discard
            var game = Game<SolGame_pyramid>("Games/Pyramid");
            Lay(game, (15, "9C"), (21, "8H"), (22, "5S"), (23, "4D"));
            // 4D and 9C add up to 13, but 9C on cell 15 is outside the uncovered row, so the pair
            // is refused.
            Assert.False(game.MoveAndBuild(game.stacks[23], 0, game.stacks[15]));
            // 5S and 8H make 13 and are both uncovered; OnUpdate then queues the discard, and
            // PlayQueuedMove sends both cards to stack 30.
            Assert.True(game.MoveAndBuild(game.stacks[22], 0, game.stacks[21]));
            game.OnUpdate();
            Assert.True(game.PlayQueuedMove());
            Assert.Equal((0, 2), (game.stacks[21].Count, game.stacks[30].Count));
        }

        [Fact]
        public void TriPeaksPlaysOneRankUpOrDownOnlyFromUncoveredCells()
        {
            // ids: 0-27 cells (18-27 the bottom row), 28 talon, 29 the play stack
            var game = Game<SolGame>("Games/TriPeaks/TriPeaks");
            Lay(game, (9, "6D"), (18, "6C"), (19, "8D"), (20, "5D"), (29, "5H"));
            // 8D is three ranks from 5H and is refused; 6D is one rank away but sits on cell 9,
            // outside the bottom row 18-27.
            Assert.False(game.MoveAndBuild(game.stacks[19], 0, game.stacks[29]));
            Assert.False(game.MoveAndBuild(game.stacks[9], 0, game.stacks[29]));
            // 6C goes one up from 5H, then 5D goes one down from the new top 6C, so the play stack
            // reads 5H 6C 5D.
            Assert.True(game.MoveAndBuild(game.stacks[18], 0, game.stacks[29]));
            Assert.True(game.MoveAndBuild(game.stacks[20], 0, game.stacks[29]));
            Assert.Equal("5H 6C 5D", game.stacks[29].Print());
        }

        [Fact]
        public void UndoRestoresTheBoardAndRedoReplaysIt()
        {
            var game = Game<SolGame>("Games/Klondike");
            // 9C is closed under 5H, so moving 5H onto 6S uncovers it, and the move has to flip it
            // open.
            Lay(game, (6, "9C 5H"), (7, "6S"));
            game.stacks[6][0].open = false;
            string before = Board(game);
            Assert.True(game.MoveAndBuild(game.stacks[6], 1, game.stacks[7]));
            Assert.True(game.stacks[6][0].open);
            // Undo must bring back the face-down 9C as well as the 5H for the board to match its
            // state before the move.
            Assert.True(game.Undo());
            Assert.Equal(before, Board(game));
            Assert.True(game.Redo());
            Assert.Equal(("6S 5H", "9C"), (game.stacks[7].Print(), game.stacks[6].Print()));
        }

        [Fact]
        public void ABoardWithEveryFoundationFullIsWon()
        {
            var game = Game<SolGame>("Games/Klondike");
            // Hearts stop at QH with KH left on tableau 6, so the board is one card short until
            // that king goes to foundation 5.
            Lay(game, (2, "AC 2C 3C 4C 5C 6C 7C 8C 9C TC JC QC KC"), (3, "AD 2D 3D 4D 5D 6D 7D 8D 9D TD JD QD KD"),
                (4, "AS 2S 3S 4S 5S 6S 7S 8S 9S TS JS QS KS"), (5, "AH 2H 3H 4H 5H 6H 7H 8H 9H TH JH QH"), (6, "KH"));
            Assert.False(game.IsWon());
            Assert.True(game.MoveAndBuild(game.stacks[6], 0, game.stacks[5]));
            Assert.True(game.IsWon());
        }

        [Fact]
        public void KlondikeSolverFindsTheBuildAndNothingOnABlockedBoard()
        {
            var game = Game<SolGame>("Games/Klondike");
            var solver = new KlondikeSolver(game);
            // KS and QH give exactly one build, reported as card index 0 of stack 7 onto stack 6;
            // with QS the colours match and the solver returns nothing.
            Lay(game, (6, "KS"), (7, "QH"));
            var move = Assert.Single(solver.FindMoves());
            Assert.Equal((game.stacks[7], 0, game.stacks[6]), (move.fromStack, move.cardIndex, move.toStack));
            Lay(game, (6, "KS"), (7, "QS"));
            Assert.Empty(solver.FindMoves());
        }


        [Fact]
        public void TriPeaksSolverFindsThePlayAndTheLastDealWithoutOneIsALossButALockedTalonIsNotDealtOut()
        {
            // solitaireName is static and is set before the game is built, so it stays set for the
            // rest of the process.
            SolitaireComponent.solitaireName = SolitaireGame.TRIPEAKS;
            var game = Game<TripeaksSolGame>("Games/TriPeaks/TriPeaks");
            Lay(game, (18, "6C"), (19, "8D"), (28, "KS"), (29, "5H"));
            game.comboBonusCardLocations.Clear(); // no random bonus card on this board
            Assert.Same(game.stacks[18], Assert.Single(game.solver.FindMoves()).fromStack);
            game.FindStack<Talon>().talonDealEnabled = false; // as the tutorial locks it
            // Playing 6C scores 1 and starts a combo of 1; 8D is two ranks from the new top 6C, so
            // no play is left.
            Assert.True(game.AutoPlayToFoundation(game.stacks[18]));
            Assert.Equal((1, 1), (game.score, game.combo));
            Assert.Empty(game.solver.FindMoves());
            // With the talon locked and no move left, the game is not lost; only after KS, the
            // talon's last card, is dealt does IsLoss report a loss.
            Assert.False(game.IsLoss());
            game.FindStack<Talon>().talonDealEnabled = true;
            game.ReshuffleAndDeal();
            Assert.True(game.IsLoss());
        }

        [Fact]
        public void StateManagerReadsBackASavedBoardInBothNotations()
        {
            var sol = Make<SolitaireComponent>(c => c.gameFile = "Games/Klondike");
            var manager = Make<SolitaireStateManager>(m => m.solitairegame = sol);
            // One engine frame is run so both components are initialised before the first save.
            UnityEngine.EngineHost.RunFrame();
            // Two texts of the same deal: the default hashed form and the readable form selected
            // by true, which shows face-down tableau cards as '?'.
            string hashed = manager.SaveBoardStateToText(), readable = manager.SaveBoardStateToText(true);
            Assert.Contains("Tableau: ?", readable);
            // Each load follows a fresh deal with another seed, so a matching save afterwards
            // shows the load replaced the board; each notation restores the board saved in the
            // other.
            sol.NewGame(2);
            Assert.NotEqual(hashed, manager.SaveBoardStateToText());
            manager.LoadBoardStateFromText(readable);
            Assert.Equal(hashed, manager.SaveBoardStateToText());
            sol.NewGame(3);
            manager.LoadBoardStateFromText(hashed);
            Assert.Equal(readable, manager.SaveBoardStateToText(true));
        }

        /// <summary>
        /// maxredeals starts at -1 so the test can see that naming it without a value leaves it
        /// unchanged.
        /// </summary>
        class Rules { public bool descending; public int maxredeals = -1; }

        [Fact]
        public void RuleWordsSetTheirFieldsAndPrintingShowsTheSetOnes()
        {
            var rules = new Rules();
            // The bare word descending sets the bool to true, while the bare maxredeals keeps its
            // -1.
            Utility.ReflectObject(rules, " descending maxredeals"); // a number rule named without its value
            Assert.Equal((true, -1), (rules.descending, rules.maxredeals));
            Utility.ReflectObject(rules, " maxredeals:2");
            // Console output is redirected into a StringWriter and put back right after, so the
            // printed rules can be compared as text.
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            Utility.PrintObject(rules);
            Console.SetOut(console);
            // Each field is followed by \n, descending as a bare word and maxredeals as
            // name=value, and the output ends with one Environment.NewLine.
            Assert.Equal("descending\nmaxredeals=2\n" + Environment.NewLine, printed.ToString());
        }
    }
}
