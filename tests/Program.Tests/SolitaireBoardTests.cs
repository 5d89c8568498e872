/*
 * Plays solitaire boards end to end through their components and the card router. Board builds a
 * game component beside its state manager, and Lay replaces the deal with a written layout through
 * that manager's text loader. Pointer, Tap, DoubleTap and Drag press on world points by turning
 * them into screen pixels. Several tests register scene builders, so that loading a scene or
 * pressing a button creates the board. LoggedInWithModal supplies a logged-in player and a result
 * modal, so wins, losses and forfeits can be checked in the fake PlayFab statistics and the coin
 * total. Every test ends by checking that the engine recorded no exceptions.
 */
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using SolitaireEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class SolitaireBoardTests : EngineTest
    {
        /// <summary>
        /// Takes the first count ranks in order and appends the suit: Run('S', 3) gives "AS,2S,3S",
        /// and Run('S', 13) gives the whole suit from ace to king.
        /// </summary>
        static string Run(char suit, int count) => string.Join(",", "A23456789TJQK".Take(count).Select(r => $"{r}{suit}"));

        /// <summary>A solitaire component as its scene holds it: the game file, a board state manager
        /// beside it, then whatever else the test adds to its object.</summary>
        static T Board<T>(string file, System.Action<T> more = null) where T : SolitaireComponent => Make<T>(c =>
        {
            c.gameFile = file;
            // Each of the three popup objects gets a CanvasGroup and starts hidden, so a later
            // activeSelf check shows that the game itself opened it.
            foreach (var popup in new[] { c.gameResultPopup, c.loseGamePopup, c.forfeitButton })
            {
                popup.AddComponent<CanvasGroup>();
                popup.SetActive(false);
            }
            // The state manager is pointed back at this component, and Lay and the look-change
            // test depend on that link.
            c.gameObject.AddComponent<SolitaireStateManager>().solitairegame = c;
            more?.Invoke(c);
        });

        /// <summary>Lays open cards ("KS,QH"; "?KS" face down) on the given stack ids, the rest empty,
        /// through the board's text loader, and runs a frame so the new cards take input.</summary>
        static void Lay(SolitaireComponent sol, params (int id, string cards)[] cards)
        {
            // The loader gets one line per stack in id order, of the form "<stack type name>:
            // cards". An id missing from the list yields a default tuple whose null cards become
            // "EMPTY", and a repeated id uses its first entry.
            var lines = sol.game.stacks.Select((s, i) => s.GetType().Name + ": " + (cards.FirstOrDefault(c => c.id == i).cards ?? "EMPTY"));
            sol.GetComponent<SolitaireStateManager>().LoadBoardStateFromText("###Notation readable\n" + string.Join("\n", lines));
            EngineHost.RunFrame();
        }

        static CardComponent Card(SolitaireComponent sol, int stack) =>
            ((GameObject)sol.game.stacks[stack].TopCard().gameObject).GetComponent<CardComponent>();

        /// <summary>The persistent objects and a PlayFab player logged in; a result modal for the reports.</summary>
        static PointGoalGameResultModalManager LoggedInWithModal()
        {
            Persistent();
            LoggedIn("t");
            EngineHost.RunFrame();
            // Coins are zeroed after the login frame, so later totals count from here: 530 after
            // the Klondike win and 500 after a forfeit.
            SaveData.fentetiaCoins = 0;
            return Make<PointGoalGameResultModalManager>();
        }

        static bool Shows(PointGoalGameResultModalManager modal, string text) =>
            EngineHost.RunUntil(() => modal && modal.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text.Contains(text)), 5);

        // Klondike ids: 0 talon, 1 waste, 2-5 foundations, 6-12 tableaus.
        [Fact]
        public void KlondikeDealIsWonByTapsWithTheAcesGoingUpByThemselvesAndIsCountedReportedAndShown()
        {
            var modal = LoggedInWithModal();
            var cards = Pointer();
            var sol = Board<KlondikeSolitaireComponent>("Games/Klondike", c =>
            {
                c.gameObject.AddComponent<KlondikePlayFabManager>().pointGoalModal = modal;
                c.gameObject.AddComponent<StatsComponent>();
            });
            EngineHost.RunFrame();
            Assert.Equal("0", sol.scoreText.text);
            sol.NewGame(5); // AD and AH lie open on the tableau, AS and AC in the talon
            // Each round double-taps up to two cards on every tableau and waste stack. The count
            // of open cards is re-read after each tap because a move can empty the stack. The loop
            // stops on a win or after 50 rounds.
            for (int round = 0; round < 50 && !sol.game.IsWon(); round++)
            {
                int moves = sol.game.Moves;
                foreach (var s in sol.game.stacks.Where(s => s is Tableau || s is Waste))
                    for (int top = 0; top < 2 && s.CountOpenCards > 0; top++)
                        DoubleTap(cards, s[top == 1 || s is Waste ? s.Count - 1 : s.Count - s.CountOpenCards]);
                // If a round changed no move count, the loop taps the board origin instead.
                if (sol.game.Moves == moves)
                    Tap(cards, Vector3.zero);
            }
            Assert.True(Shows(modal, "won"));

            Assert.True(sol.game.IsWon() && sol.gameResultPopup.activeSelf);
            // The Klondike score text shows the move count.
            Assert.Equal(sol.game.Moves.ToString(), sol.scoreText.text);
            var player = PlayFabServer.Player("t");
            Assert.Equal((1, sol.game.Moves), (player.Statistics["KlondikeTimesWon"], player.Statistics["KlondikeBestMoveCount"]));
            // The win puts "30" in the modal and brings coins from 0 to 530.
            Assert.Equal(("30", 500 + 30), (Get<TMPro.TMP_Text>(modal, "pointsText").text, SaveData.fentetiaCoins)); // the title's amount for a win
            var stats = sol.GetComponent<StatsComponent>();
            // The start-up deal plus NewGame(5) make two games played, of which one was won.
            Assert.Equal((2, 1), (stats.GetGamesPlayed("Games/Klondike"), stats.GetGamesWon("Games/Klondike")));
            Assert.Empty(EngineHost.exceptions);
        }

        // FreeCell ids: 0-3 free cells, 4-7 foundations, 8-15 tableaus.
        [Fact]
        public void FreeCellRefusesABuildWithoutAMoveAndADoubleTapSendsACardToAFreeCellAndTheAceUnderItUp()
        {
            var cards = Pointer();
            var sol = Board<SolitaireComponent>("Games/FreeCell");
            EngineHost.RunFrame();
            Lay(sol, (8, "AH,JS"), (9, "KC"));
            // The drag goes from stack 8's jack at x 0 to the king of clubs at x 1.2.
            Drag(cards, new Vector3(0, -1.8f), new Vector3(1.2f, -1.8f));
            // The jack stays on the ace with no move counted, and Undo returns false because there
            // is nothing to undo.
            Assert.Equal(("AH JS", 0, false), (sol.game.stacks[8].Print(), sol.game.Moves, sol.game.Undo()));

            DoubleTap(cards, sol.game.stacks[8].TopCard());
            // The jack goes to the first free cell, and the ace left under it climbs to foundation
            // 4 without another tap, emptying stack 8.
            Assert.Equal(("JS", "AH", 0), (sol.game.stacks[0].Print(), sol.game.stacks[4].Print(), sol.game.stacks[8].Count));
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void KlondikeWithNoMovesLeftShowsTheLossOnceAndReportsTheForfeit()
        {
            var modal = LoggedInWithModal();
            var sound = Make<SoundEffectsComponent>(s => s.name = "SoundEffects");
            Set(sound, "clips", new[] { new AudioClip() });
            var sol = Board<KlondikeSolitaireComponent>("Games/Klondike",
                c => c.gameObject.AddComponent<KlondikePlayFabManager>().pointGoalModal = modal);
            EngineHost.RunFrame();
            // The talon holds one face-down 2H, foundation 2 holds the ace of clubs, and the kings
            // sit on tableaus 6 and 7.
            Lay(sol, (0, "?2H"), (2, "AC"), (6, "KS"), (7, "KC"));
            Card(sol, 0).OnPointerDown();
            EngineHost.RunFrames(2);
            // Game time is sampled two frames after the draw and again two frames later. It stays
            // equal because the timer stops once the loss is found.
            var spent = sol.gameTimeSpan;
            EngineHost.RunFrames(2);

            Assert.Equal(("2H", spent), (sol.game.stacks[1].TopCard().GetNotation(), sol.gameTimeSpan));
            Assert.True(sol.loseGamePopup.activeSelf && sol.forfeitButton.activeSelf);
            ((GameObject)sol.game.stacks[0].gameObject).GetComponent<CardComponent>().OnPointerDown();
            Assert.Equal(1, sol.game.stacks[0].Count);
            // Exactly one sound is played across these presses.
            Assert.Single(sound.GetComponentInChildren<AudioSource>().oneShots);
            sol.ForfeitGame();
            Assert.True(Shows(modal, "game over"));
            Assert.Equal(1, PlayFabServer.Player("t").Statistics["KlondikeTimesForfeited"]);
            Assert.Equal(500, SaveData.fentetiaCoins);
            Assert.Empty(EngineHost.exceptions);
        }

        // TriPeaks ids: 0-27 cells (0-2 the peaks, 18-27 the bottom row), 28 talon, 29 the play stack.
        [Fact]
        public void TriPeaksFromItsButtonScoresTheComboWithBothBonusesAndReportsTheLoss()
        {
            LoggedInWithModal();
            UnityEngine.Random.InitState(1); // the bonus card falls off the peaks
            TripeaksSolitaireComponent sol = null;
            PointGoalGameResultModalManager modal = null;
            // Pressing the TriPeaks button loads the "TriPeaks" scene, and the registered builder
            // creates the board and result modal at that point, so sol and modal are only set
            // after the click.
            SceneManager.sceneBuilders["TriPeaks"] = () => sol = Board<TripeaksSolitaireComponent>("Games/TriPeaks/TriPeaks",
                c => c.gameObject.AddComponent<TripeaksPlayFabManager>().pointGoalModal = modal = Make<PointGoalGameResultModalManager>());
            var button = Make<TriPeaksButton>(b => b.gameObject.AddComponent<Button>());
            EngineHost.RunFrame();
            button.GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(2);
            int bonus = sol.game.comboBonusCardLocations.Single();
            // The play stack gets 5H, the bonus cell gets 6C, peak 0 gets 7D, bottom cell 27 gets
            // 9S, and the talon one face-down KS.
            Lay(sol, (29, "5H"), (bonus, "6C"), (0, "7D"), (27, "9S"), (28, "?KS"));
            Card(sol, 27).OnPointerDown(); // not playable: the next tap is a play of its own
            Card(sol, bonus).OnPointerDown();
            Card(sol, 0).OnPointerDown();
            EngineHost.RunFrame();
            // The expected score is written as its four parts, 3 + 1 + 5 + 15 = 24, which the loss
            // report later shows.
            Assert.Equal((3 + 1 + 5 + 15, "5"), (sol.game.score, sol.comboText.text));

            // Drawing the last talon card leaves no play, so the game is lost, the combo text
            // resets to "0" and 24 becomes the high score.
            Card(sol, 28).OnPointerDown();
            Assert.True(Shows(modal, "Score: 24"));
            Assert.True(sol.game.IsLoss() && sol.gameResultPopup.activeSelf);
            Assert.Equal("0", sol.comboText.text);
            Assert.Equal(24, PlayFabServer.Player("t").Statistics["TripeaksHighScore"]);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void SpiderSuitChoiceReloadsWithThatGameFileAndTheForfeitReportsIt()
        {
            LoggedInWithModal();
            SpiderSolitaireSuitSelectModal suits = null;
            PointGoalGameResultModalManager modal = null;
            // Loading "Spider" runs this builder. The board starts with no game file and three
            // suit files, and the suit modal gets three buttons.
            SceneManager.sceneBuilders["Spider"] = () =>
            {
                Board<SpiderSolitaireComponent>(null, c =>
                {
                    (c.Spider1SuitGameFile, c.Spider2SuitGameFile, c.Spider4SuitGameFile) = ("Games/Spider1Suit", "Games/Spider2Suit", "Games/Spider4Suit");
                    c.gameObject.AddComponent<SpiderPlayFabManager>().pointGoalModal = modal = Make<PointGoalGameResultModalManager>();
                });
                suits = Make<SpiderSolitaireSuitSelectModal>(m => m.suitButtons = new[] { 0, 1, 2 }.Select(_ =>
                    new SpiderSolitaireSuitSelectModal.SuitButton { radioButton = new GameObject().AddComponent<Image>() }).ToArray());
            };
            SceneManager.LoadScene("Spider");
            EngineHost.RunFrames(2);
            suits.OpenModalGameOptionMode();
            suits.Select4Suit();
            suits.Confirm();
            EngineHost.RunFrames(2);

            var sol = Object.FindObjectOfType<SpiderSolitaireComponent>();
            // The 4-suit choice is the third button, so its stored preference is index 2, and the
            // reload uses the 4-suit file.
            Assert.Equal((2, "Games/Spider4Suit"), (PlayerPrefs.GetInt("PreferredSpiderSuit"), sol.gameFile));
            Assert.Equal(4, sol.game.stacks.SelectMany(s => s.cards).Select(c => c.suit).Distinct().Count());
            // A full spade run from ace to king lies on stack 1, with 5H on stack 9, before the
            // forfeit.
            Lay(sol, (1, Run('S', 13)), (9, "5H"));
            sol.SpiderOpenNewGameOrForfeitModal();
            sol.forfeitModal.onConfirm();
            Assert.True(Shows(modal, "game over"));
            Assert.Equal(1, PlayFabServer.Player("t").Statistics["SpiderTimesForfeited"]);
            Assert.Equal(500, SaveData.fentetiaCoins); // a lost game pays nothing
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void SpiderTapsSendACardToItsTargetsInTurnAndAfterADealToTheFewerLeft()
        {
            var cards = Pointer();
            var sol = Board<SpiderSolitaireComponent>(null, c => c.Spider1SuitGameFile = "Games/Spider1Suit");
            EngineHost.RunFrame();
            // Stack 0 holds ten face-down cards for the deal. Stack 9 ends in 5S, stacks 10 to 12
            // hold the sixes, and stacks 13 to 18 hold a king each.
            Lay(sol, new[] { (0, "?KD,?KD,?KD,?KD,?KD,?KD,?KD,?4S,?6C,?KD"), (9, "9D,5S"), (10, "6S"), (11, "6H"), (12, "6D") }
                .Concat(Enumerable.Range(13, 6).Select(id => (id, "KS"))).ToArray());
            var five = (GameObject)sol.game.stacks[9].TopCard().gameObject;
            Tap(cards, five.transform.position + new Vector3(0, 0.4f));
            Tap(cards, five.transform.position + new Vector3(0, 0.4f));
            // The first tap sends 5S onto 6S on stack 10, and the second tap moves it on to 6H on
            // stack 11.
            Assert.Equal(("9D", "6S", "6H 5S"), (sol.game.stacks[9].Print(), sol.game.stacks[10].Print(), sol.game.stacks[11].Print()));
            Card(sol, 0).OnPointerDown(); // the deal leaves the 6C as the only other target
            EngineHost.RunFrames(40);
            Tap(cards, five.transform.position + new Vector3(0, 0.4f));
            // After the deal, 6C lies on stack 10 and 4S on the 5S, so the tap carries 5S with 4S
            // onto the 6C.
            Assert.Equal(("6S 6C 5S 4S", "6H"), (sol.game.stacks[10].Print(), sol.game.stacks[11].Print()));
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void TriPeaksTutorialOpensTheStockForTheAceDraggedOntoTheWasteAndStepsToAWinAndANewGameEndsIt()
        {
            SolitaireComponent.solitaireName = SolitaireGame.DEFAULT; // as the app starts
            var cards = Pointer();
            var sol = Board<TripeaksSolitaireComponent>("Games/TriPeaks/TriPeaks", c => c.gameObject.AddComponent<TripeaksPlayFabManager>());
            var tutorial = Make<TripeaksTutorial>(t =>
            {
                // The objects behind the tutorial's own references are destroyed before it is
                // rewired to this board, so only one board takes part.
                foreach (var wired in new Component[] { t.solitaire, t.stateManager, t.playFabManager }) Object.Destroy(wired.gameObject);
                (t.solitaire, t.stateManager, t.playFabManager) = (sol, sol.GetComponent<SolitaireStateManager>(), sol.GetComponent<TripeaksPlayFabManager>());
                // There are seven texts, one for each step index from 0 to 6.
                t.tutorialTexts = Enumerable.Range(0, 7).Select(_ => new GameObject().AddComponent<Text>()).ToArray();
            });
            EngineHost.RunFrame();
            tutorial.StartTutorial();
            EngineHost.RunFrames(2);
            // While the tutorial runs, its PlayFab manager is disabled.
            Assert.True(tutorial.tutorialTexts[0].enabled && !tutorial.playFabManager.enabled);
            Tap(cards, Card(sol, 22).transform.position);
            Assert.True(tutorial.curTutorialStep == 1 && tutorial.tutorialTexts[1].enabled && !tutorial.tutorialTexts[0].enabled);
            // The listed cells are tapped in this order, then the talon, which reaches step 3 with
            // two cards left in the talon and 2D on the play stack.
            foreach (int stack in new[] { 24, 25, 15, 23, 14, 13, 7 })
                Tap(cards, Card(sol, stack).transform.position);
            Tap(cards, Card(sol, 28).transform.position);
            Assert.Equal((3, 2, "2D"), (tutorial.curTutorialStep, sol.game.stacks[28].Count, sol.game.stacks[29].TopCard().GetNotation()));

            // The ace from cell 6 is dragged onto the play stack, which advances to text 4.
            Drag(cards, Card(sol, 6).transform.position, Card(sol, 29).transform.position);
            Assert.True(tutorial.tutorialTexts[4].enabled && sol.game.stacks[29].TopCard().rank == Rank.Ace);
            Tap(cards, Card(sol, 28).transform.position);
            Assert.Equal((1, "2H"), (sol.game.stacks[28].Count, sol.game.stacks[29].TopCard().GetNotation()));
            Assert.True(tutorial.tutorialTexts[5].enabled && !tutorial.tutorialTexts[4].enabled);
            Tap(cards, Card(sol, 2).transform.position);
            Assert.True(tutorial.tutorialTexts[6].enabled && sol.game.IsWon() && sol.gameResultPopup.activeSelf);
            // NewGame ends the tutorial and turns the PlayFab manager back on.
            sol.NewGame();
            Assert.True(!tutorial.tutorialActive && tutorial.playFabManager.enabled);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void ChangingTheLooksReloadsTheSceneWithTheCachedBoardOnceInTheChosenCardSetAndBackground()
        {
            // The static cache is cleared so no board left by another test can be restored here.
            SolitaireStateCache.cache.Clear();
            SolitaireCardsetSelector cardsets = null;
            SolitaireBackgroundSelector backgrounds = null;
            SceneManager.sceneBuilders["Klondike"] = () =>
            {
                var sol = Board<KlondikeSolitaireComponent>("Games/Klondike", c =>
                {
                    c.gameObject.AddComponent<SolitaireStateCache>().stateManager = c.GetComponent<SolitaireStateManager>();
                    c.gameObject.AddComponent<SolitaireCardDesignSelector>();
                    c.gameObject.AddComponent<StatsComponent>();
                });
                // The card set selector's own solitaire object is destroyed and replaced by this
                // scene's board.
                cardsets = Make<SolitaireCardsetSelector>(s => { Object.Destroy(s.solitairegame.gameObject); s.solitairegame = sol; });
                backgrounds = Make<SolitaireBackgroundSelector>();
            };
            SceneManager.LoadScene("Klondike");
            EngineHost.RunFrames(2);
            var first = Object.FindObjectOfType<KlondikeSolitaireComponent>();
            first.ReshuffleAndDeal();
            // The board text is saved right after the reshuffle so the reloaded scene can be
            // compared with it.
            string board = first.GetComponent<SolitaireStateManager>().SaveBoardStateToText(true);
            // Background index 3 ends up as "bg4" and card set 2 as "cardReverse_2".
            backgrounds.dropDown.value = 3;
            cardsets.dropDown.value = 2;
            EngineHost.RunFrames(2);

            var sol = Object.FindObjectOfType<KlondikeSolitaireComponent>();
            Assert.NotSame(first, sol);
            Assert.Equal(board, sol.GetComponent<SolitaireStateManager>().SaveBoardStateToText(true));
            Assert.Equal("cardReverse_2", ((GameObject)sol.game.stacks[12][0].gameObject).GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("Images/TriPeaks/bg4", backgrounds.background.sprite.name);
            // The restored board continues the same game, so only one game is counted as played.
            Assert.Equal(1, sol.GetComponent<StatsComponent>().GetGamesPlayed("Games/Klondike")); // the same game goes on
            // A plain reload uses no cached board: a new deal differs from the saved text and
            // counts a second game.
            SceneManager.LoadScene("Klondike");
            EngineHost.RunFrames(2);
            sol = Object.FindObjectOfType<KlondikeSolitaireComponent>();
            Assert.NotEqual(board, sol.GetComponent<SolitaireStateManager>().SaveBoardStateToText(true));
            Assert.Equal(2, sol.GetComponent<StatsComponent>().GetGamesPlayed("Games/Klondike"));
            Assert.Empty(EngineHost.exceptions);
        }

        /// <summary>The scene's pointer input: a camera over the board that sees the 2D colliders, the
        /// event system and the card router.</summary>
        static DragDropCardsComponent Pointer()
        {
            // The camera stands at (4, -2, -10) and carries the 2D raycaster that lets the router
            // hit card colliders.
            Make<Camera>(c => c.gameObject.AddComponent<Physics2DRaycaster>()).transform.position = new Vector3(4, -2, -10);
            Make<EventSystem>();
            return Make<DragDropCardsComponent>();
        }

        static Vector3 Screen(Vector3 w)
        {
            // World points become viewport fractions and are then scaled to pixels.
            // UnityEngine.Screen is written in full because this method's name hides the type.
            var v = Camera.main.WorldToViewportPoint(w);
            return new Vector3(v.x * UnityEngine.Screen.width, v.y * UnityEngine.Screen.height);
        }

        /// <summary>Presses on a board point through the event system and lets the board play out.</summary>
        static void Tap(DragDropCardsComponent cards, Vector3 at, int frames = 40)
        {
            cards.OnPointerDown(new PointerEventData(EventSystem.current) { position = Screen(at) });
            EngineHost.RunFrames(frames);
        }

        /// <summary>Taps a card twice, on its uncovered top edge.</summary>
        static void DoubleTap(DragDropCardsComponent cards, Card card)
        {
            Vector3 at = ((GameObject)card.gameObject).transform.position + new Vector3(0, 0.4f);
            // Only one frame passes between the two taps, and the second tap then gets the default
            // 40 frames.
            Tap(cards, at, 1);
            Tap(cards, at);
        }

        /// <summary>Presses on a board point, drags to another and lets go, through the event system.</summary>
        static void Drag(DragDropCardsComponent cards, Vector3 from, Vector3 to)
        {
            var data = new PointerEventData(EventSystem.current) { position = Screen(from) };
            // data.position stays at the start point, so the pointer's movement reaches the router
            // only through Input.mousePosition, which is set before each call.
            Input.mousePosition = Screen(from);
            cards.OnPointerDown(data);
            cards.OnBeginDrag(data);
            Input.mousePosition = Screen(to);
            cards.OnDrag(data);
            EngineHost.RunFrame();
            cards.OnEndDrag(data);
            EngineHost.RunFrames(30);
        }

        [Fact]
        public void ADraggedCardDropsOnALegalStackAndOtherwiseGoesBackAndUndoCountsAsAMove()
        {
            var cards = Pointer();
            var sol = Board<KlondikeSolitaireComponent>("Games/Klondike");
            // Game time is run past one second before the layout is laid.
            EngineHost.RunUntil(() => Time.time > 1);
            Lay(sol, (6, "KS"), (7, "QH"), (8, "QC"));
            // Tableau columns sit 1.2 apart, so x 0 is stack 6, 1.2 is stack 7 and 2.4 is stack 8.
            Vector3 king = new Vector3(0, -1.5f), queen = new Vector3(2.4f, -1.5f);

            Drag(cards, new Vector3(1.2f, -1.5f), king + new Vector3(0.1f, -0.2f));
            Assert.Equal(("KS QH", 0), (sol.game.stacks[6].Print(), sol.game.stacks[7].Count));
            sol.Undo();
            // Both the drop and the undo count as moves, so the score reads "2".
            Assert.Equal(("KS", "2"), (sol.game.stacks[6].Print(), sol.scoreText.text));
            sol.Redo();
            // A drop lower on the covered king and a drop on empty board at (6, -4) are both
            // refused. The queen of clubs returns to x 2.4 to within two decimals.
            foreach (var drop in new[] { king + new Vector3(0, -0.4f), new Vector3(6, -4) })
            {
                Drag(cards, queen, drop);
                Assert.Equal(("KS QH", "QC"), (sol.game.stacks[6].Print(), sol.game.stacks[8].Print()));
                Assert.Equal(queen.x, Card(sol, 8).transform.position.x, 2);
            }
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
