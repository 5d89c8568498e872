/*
 * Checks how the pastime games report to the player's save and to PlayFab: each test starts from
 * cleared save data and a signed-in player p1 on the fake server. Tests send scores, puzzle
 * completions or word-game progress, then check what the server stored, the coins in SaveData and
 * the text of the result modals. Play stores a GameState under a game id and makes it current, so
 * score displays and game-over code read it. Other tests cover the restart and exit modals, price
 * labels, level buttons, the goal status modal, the tutorial and theme colours.
 */
using System;
using System.Globalization;
using System.Linq;
using BizzyBeeGames.WordGame;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class PastimeTests : EngineTest
    {
        /// <summary>
        /// Runs before each test; the frame after sign-in lets it complete so every test starts
        /// with p1 signed in.
        /// </summary>
        public PastimeTests()
        {
            SaveData.ClearSaveData();
            Persistent();
            LoggedIn("p1");
            EngineHost.RunFrame();
        }

        /// <summary>
        /// Returns the stored instance, so a test can change its score later and watch the displays
        /// follow.
        /// </summary>
        static GameState Play(string id, int score)
        {
            var state = new GameState { Score = score };
            UserProgress.Current.SetGameState(id, state);
            UserProgress.Current.CurrentGameId = id;
            return state;
        }

        [Fact]
        public void TenByTenGameOverSendsTheScoreAndShowsTheReply()
        {
            Play("1010", 40);
            // The server's point goal record sets the values the reply reports, including the
            // bonus of 50 shown in the goal text.
            PlayFabServer.Player("p1").ReadOnlyData["PointGoal"] = "{\"playerEarnedPoints\":100,\"pointGoalPointCap\":100,\"bonusAmount\":50}";
            var selector = Make<GameSelector>();
            var controller = Make<GameController1010PlayFabController>(c => c.gameObject.AddComponent<GameController1010>());
            // A score of 40 becomes the TenByTen high score and adds 20 coins to the starting 500,
            // making 520.
            controller.GameOverCloudScript();
            Assert.True(EngineHost.RunUntil(() => selector.gameOverMessage.text != ""));
            Assert.Equal(40, PlayFabServer.Player("p1").Statistics["TenByTenHighScore"]);
            Assert.Equal("You gained <b>20</b> based on your score!\nYour total is now at <b>520</b>.", selector.gameOverMessage.text);
            Assert.Equal(520, SaveData.fentetiaCoins);
            Assert.Equal("Score: 40  |  High Score: 40", Get<TMPro.TMP_Text>(selector.pointGoalModal, "scoreHighScoreText").text);
            Assert.Equal("50 for reaching your goal!", Get<TMPro.TMP_Text>(selector.pointGoalModal, "GoalMetText2Text").text);

            UnityEngine.Object.Destroy(selector.gameObject); // a scene without the game selector still sends the score
            Play("1010", 60);
            controller.GameOverCloudScript();
            // The high score rises to 60 without a selector to show the reply; the extra frame
            // lets any late callback run, so an error there would be logged.
            Assert.True(EngineHost.RunUntil(() => PlayFabServer.Player("p1").Statistics["TenByTenHighScore"] == 60));
            EngineHost.RunFrame();
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void ScoreDisplaysFollowTheGameState()
        {
            var state = Play("1010", 30);
            var score = Make<ScoreCounter>(parent: new GameObject("hud").transform);
            var top = Make<TopScoreCounter>(parent: score.transform.parent);
            var gameOver = Make<GameOverScoreText>(g => g.gameObject.AddComponent<TMPro.TextMeshProUGUI>());
            EngineHost.RunFrame();
            // Counters read the current state: the score label follows the new 12, while the top
            // label keeps the stored 30.
            state.Score = 12;
            Assert.Equal(("12", "30"), (Get<TMPro.TMP_Text>(score, "label").text, Get<TMPro.TMP_Text>(top, "label").text));
            // Making another game current switches both the counter and the game-over text to its
            // score of 7.
            Play("other", 7);
            Assert.Equal("7", Get<TMPro.TMP_Text>(score, "label").text);
            Assert.Equal("you earned 7 points!", gameOver.modalScoreText.text);
        }

        [Fact]
        public void RestartClearsTheBoardAndExitGoesToTheCottage()
        {
            // Restart reloads the same scene, so TenByTen appears twice in the load list; exit
            // loads the cottage interior.
            SceneManager.SetBuildScenes("TenByTen", "HomeInterior_Art");
            SceneManager.LoadScene("TenByTen");
            EngineHost.RunFrame();
            var state = Play("1010", 5);
            // A non-empty field makes the reset visible.
            state.SetField(new[] { 1, 2 });
            var modals = Make<RestartExitModals>();
            // Restart asks first; confirming empties the field, saves the state under
            // userProgress_gameState_1010 and reloads the scene.
            modals.RestartOnClickNeedConfirm();
            modals.restartModal.onConfirm();
            EngineHost.RunFrame();
            Assert.Empty(state.GetField());
            Assert.Contains("\"field\":[]", PlayerPrefs.GetString("userProgress_gameState_1010"));
            Assert.Equal(new[] { "TenByTen", "TenByTen" }, SceneManager.loadedSceneNames);

            modals = Make<RestartExitModals>();
            modals.ExitOnClickNeedConfirm();
            modals.exitModal.onConfirm();
            Assert.True(EngineHost.RunUntil(() => SceneManager.loadedSceneNames.Contains("HomeInterior_Art")));
        }

        [Fact]
        public void PriceLabelShowsWhatIsLeftToPayAndItsCurrency()
        {
            var label = Make<PriceLabel>();
            // An ads price shows its amount with the ads icon, not the coin icon.
            label.SetPrice("theme2", new Price { value = 25, type = PriceType.Ads });
            Assert.Equal("25", Get<Text>(label, "priceText").text);
            Assert.True(Get<GameObject>(label, "adsIcon").activeSelf);
            Assert.False(Get<GameObject>(label, "coinIcon").activeSelf);
        }

        [Fact]
        public void JigsawWinIsMarkedSentAndShownWithTheFirstTimeBonus()
        {
            // Two pieces on puzzle 1; the list has 3 puzzles in 2 modes, so completions form a 3
            // by 2 table.
            var game = Make<PuzzleGameController>(g => { g.numPieces = 2; g.currentPuzzle = 1; });
            var list = Make<ChoosePuzzleFromList>(l => { l.puzzleGameController = game; l.numPuzzles = 3; l.numPuzzleModes = 2; });
            var results = Make<PuzzlePlayfabIntegration>(p => p.puzzleList = list);
            EngineHost.RunFrame();
            // Placing the second of two pieces wins, and the integration sends the table to the
            // server as PuzzleCompletions.
            game.PiecePlaced();
            game.PiecePlaced();
            Assert.True(EngineHost.RunUntil(() => PlayFabServer.Player("p1").ReadOnlyData.ContainsKey("PuzzleCompletions")));
            EngineHost.RunFrame();
            Assert.True(SaveData.puzzleCompletions.puzzle[1].mode[0]);
            // Puzzle 1 mode 0 is now true, while puzzle 0 stays [false,false].
            Assert.Contains("[false,false]},{\"mode\":[true,false]}", PlayFabServer.Player("p1").ReadOnlyData["PuzzleCompletions"]);
            Assert.True(results.pointGoalModal.star.activeSelf);
            // A first win shows the star and pays 20 plus a 50 first-time bonus: 500 + 20 + 50 =
            // 570.
            Assert.Equal(("1st time completion bonus: 50", 500 + 20 + 50), (Get<TMPro.TMP_Text>(results.pointGoalModal, "scoreHighScoreText").text, SaveData.fentetiaCoins));

            // Winning the same puzzle again hides the star and pays only 20, so coins reach 590.
            game.RestartPuzzle();
            game.PiecePlaced();
            game.PiecePlaced();
            EngineHost.RunFrames(3);
            Assert.False(results.pointGoalModal.star.activeSelf);
            Assert.Equal(500 + 70 + 20, SaveData.fentetiaCoins);

            UnityEngine.Object.Destroy(results.gameObject); // the next visit loads a table saved before puzzles and modes were added
            // A one-puzzle, one-mode table is widened to 3 by 2 with false in new cells, keeping
            // the old true at puzzle 0 beside the new win at puzzle 1.
            SaveData.puzzleCompletions = new TotalPuzzleCompletionsArray { puzzle = new[] { new PuzzleModeCompletion { mode = new[] { true } } } };
            Make<PuzzlePlayfabIntegration>(p => p.puzzleList = list);
            EngineHost.RunFrame();
            game.RestartPuzzle();
            game.PiecePlaced();
            game.PiecePlaced();
            EngineHost.RunFrames(3);
            Assert.Contains("{\"mode\":[true,false]},{\"mode\":[true,false]},{\"mode\":[false,false]}", PlayFabServer.Player("p1").ReadOnlyData["PuzzleCompletions"]);
        }

        [Fact]
        public void PuzzleChooserShowsStarsAndSwitchesPuzzle()
        {
            // Puzzle 0 is done in mode 0 only, so its first star is on and its second off.
            SaveData.puzzleCompletions = new TotalPuzzleCompletionsArray { puzzle = new[] { new PuzzleModeCompletion { mode = new[] { true, false } } } };
            var game = Make<PuzzleGameController>(g => g.currentPuzzle = 3);
            var list = Make<ChoosePuzzleFromList>(l => l.puzzleGameController = game);
            var selector = Make<PuzzleSelectorController>(s =>
            {
                s.puzzleSelectorScript = list;
                s.puzzleStars = new[] { new PuzzleSelectorController.puzzleSelectStars { stars = new[] { Make<Toggle>(), Make<Toggle>() } } };
            });
            Assert.Equal((true, false), (selector.puzzleStars[0].stars[0].isOn, selector.puzzleStars[0].stars[1].isOn));
            // Selecting puzzle 0 sets the game's current puzzle and hides the chooser.
            selector.onPuzzleSelected(0);
            Assert.Equal(0, game.currentPuzzle);
            Assert.False(selector.gameObject.activeSelf);
        }

        [Fact]
        public void PuzzleSettingsApplyAfterConfirmingAndAreKept()
        {
            // With background display saved as off, a new controller starts with it hidden.
            PlayerPrefs.SetInt("puzzle_showPuzzleBackground", 0);
            var game = Make<PuzzleGameController>();
            Assert.False(game.puzzleBackground.activeSelf);
            var list = Make<ChoosePuzzleFromList>(l => l.puzzleGameController = game);
            var menu = Make<PuzzleSettingsMenu>(m =>
            {
                m.controller = game; m.controllerPuzzleList = list;
                m.puzzleModeToggles = new[] { Make<Toggle>(), Make<Toggle>() };
            });
            menu.puzzleModeToggles[1].isOn = true;
            // Changing mode only asks for confirmation; declining keeps mode 0, turns toggle 0
            // back on and leaves the menu open.
            menu.onPuzzleModeChange(1);
            Assert.Equal(0, game.currentPuzzleMode);
            menu.confirmModal.onDecline();
            Assert.True(menu.puzzleModeToggles[0].isOn && menu.gameObject.activeSelf);
            menu.onPuzzleModeChange(1);
            // Confirming applies mode 1 and saves it under puzzle_puzzleMode.
            menu.confirmModal.onConfirm();
            Assert.Equal((1, 1), (game.currentPuzzleMode, PlayerPrefs.GetInt("puzzle_puzzleMode")));

            // Snap-to-board also waits for confirmation; once saved as 0, a freshly made
            // controller reads it and starts with snapping off.
            menu.snapToBoardToggle.isOn = false;
            menu.onSnapToBoardToggle();
            menu.confirmModal.onConfirm();
            Assert.Equal(0, PlayerPrefs.GetInt("puzzle_snapToBoard", 1));
            Assert.False(Make<PuzzleGameController>().SnapToBoard);
        }

        [Fact]
        public void WordGameCompletionSavesProgressAndShowsTheFirstCompletionAndHintBonuses()
        {
            // The remote data marks easy_0 done and holds the next daily puzzle date, which must
            // come back unchanged from the server save.
            SaveData.wordGameRemoteSaveData = WordGamePlayFabManager.ConvertJSONStringtoPlayfabData("{\"NextDailyPuzzleAt\":\"20261215\",\"completedLevels\":[\"easy_0\"]}");
            var words = Make<GameManager>();
            var manager = Make<WordGamePlayFabManager>(m => m.gameManager = words);
            Make<UIScreenController>();
            EngineHost.RunFrame();
            // After a frame the game manager holds the completed levels from the remote data.
            Assert.True(words.CompletedLevels["easy_0"]);
            words.ActiveCategory = "Medium";
            words.CompletedLevels["medium_3"] = true;
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("th-TH"); // a device whose calendar counts other years
            // A first completion of index 3 in Medium saves both levels to the server; the header
            // counts from 1, so index 3 reads level 4.
            EventManager.instance.DispatchEvent("onWordGamePuzzleComplete", new WordGamePuzzleCompleteEventData { puzzleIndex = 3, category = "Medium", firstCompletion = true });
            CultureInfo.CurrentCulture = culture;
            Assert.True(EngineHost.RunUntil(() => PlayFabServer.Player("p1").ReadOnlyData.ContainsKey("WordGameSaveData")));
            EngineHost.RunFrame();
            var saved = WordGamePlayFabManager.ConvertJSONStringtoPlayfabData(PlayFabServer.Player("p1").ReadOnlyData["WordGameSaveData"]);
            Assert.Equal(new[] { "easy_0", "medium_3" }, saved.completedLevels);
            Assert.Equal(new DateTime(2026, 12, 15), saved.nextDailyPuzzleAt);
            Assert.Equal("level 4", Get<TMPro.TMP_Text>(manager.pointGoalModal, "headerText").text);
            var bonus = Get<TMPro.TMP_Text>(manager.pointGoalModal, "scoreHighScoreText");
            // The first completion pays 15 plus a 30 first-time bonus: 500 + 15 + 30 = 545.
            Assert.Equal(("1st time completion bonus: 30", 500 + 15 + 30), (bonus.text, SaveData.fentetiaCoins));

            // A daily puzzle with 1 of 3 hints used pays 15 more plus a hint bonus of 10, reaching
            // 570.
            EventManager.instance.DispatchEvent("onWordGamePuzzleComplete", new WordGamePuzzleCompleteEventData { isDailyPuzzle = true, maxHints = 3, hintsUsed = 1 });
            Assert.True(EngineHost.RunUntil(() => bonus.text == "Hint bonus: 10"));
            Assert.Equal(500 + 45 + 15 + 10, SaveData.fentetiaCoins);
        }

        [Fact]
        public void LevelButtonShowsItsStateAndStartsTheLevel()
        {
            var words = Make<GameManager>();
            var screens = Make<UIScreenController>();
            var button = Make<PuzzleButton>();
            // With the first flag set the level is locked: a click shows the locked parts and
            // opens no screen.
            button.SetButtonStatus("Easy", 4, true, false);
            button.OnClick();
            Assert.True(button.LockedModeParts.activeSelf);
            Assert.Null(screens.CurrentScreenId);
            // Unlocked and completed, the number shows as index 4 + 1 padded to 05, the category
            // becomes active, the game screen opens and the gold star shows.
            button.SetButtonStatus("Easy", 4, false, true);
            button.OnClick();
            Assert.Equal(("05", "Easy", "game"), (button.unlockLevelNumberText.text, words.ActiveCategory, screens.CurrentScreenId));
            Assert.True(button.starGoldImage.enabled && !button.starWhiteImage.enabled);
        }

        [Fact]
        public void PointGoalStatusAsksTheServerAndShowsTheGoal()
        {
            SaveData.fentetiaCoins = 500;
            // The server goal is 40 earned of 100 with 150 minutes left, shown as 2 whole hours.
            PlayFabServer.Player("p1").ReadOnlyData["PointGoal"] = "{\"playerEarnedPoints\":40,\"pointGoalPointCap\":100,\"timerMinutesRemaining\":150}";
            var status = Make<PointGoalStatusModalManager>();
            // The loading curtain covers the modal until the server replies.
            Assert.True(Get<GameObject>(status, "loadingCurtain").activeSelf);
            Assert.True(EngineHost.RunUntil(() => !Get<GameObject>(status, "loadingCurtain").activeSelf));
            Assert.Equal("500", Get<TMPro.TMP_Text>(status, "pointsText").text);
            Assert.Equal(("40", "100"), (Get<TMPro.TMP_Text>(status, "earnedTodayText").text, Get<TMPro.TMP_Text>(status, "dailyGoalText").text));
            Assert.Equal("You have 2 hours left to meet your goal.", Get<TMPro.TMP_Text>(status, "BonusTimeText").text);

            PlayFabServer.Reset(); // the session ends, so the next opening's request fails
            // Re-enabling the object sends a new request; when it fails, the curtain stays up
            // until the global popup's button is pressed.
            status.gameObject.SetActive(false);
            status.gameObject.SetActive(true);
            EngineHost.RunFrame();
            Assert.True(Get<GameObject>(status, "loadingCurtain").activeSelf);
            GlobalPopUpWindows.instance.modalPopup.button.onClick.Invoke();
            Assert.False(Get<GameObject>(status, "loadingCurtain").activeSelf);
        }

        [Fact]
        public void PastimeTutorialRewardsTheFirstRunAndSteps()
        {
            // An empty flag set makes klondike a first run: the first-run panel opens and the
            // flags are saved to the server as CottageFirstRunFlags.
            SaveData.sceneFirstRunFlags = new System.Collections.Generic.Dictionary<string, string>();
            var steps = new[] { Make<PasttimeTutorialSteps>(), Make<PasttimeTutorialSteps>() }.ToList();
            var tutorial = Make<PasttimeTutorial>(t => { t.FirstRunFlag = "klondike"; t.OnboardingSteps = steps; });
            EngineHost.RunFrame();
            Assert.True(tutorial.FirstRunPanel.activeSelf);
            Assert.True(EngineHost.RunUntil(() => PlayFabServer.Player("p1").ReadOnlyData.ContainsKey("CottageFirstRunFlags")));
            // Steps show one at a time: with two steps, the second next leaves step 2 shown, and
            // previous returns to step 1.
            tutorial.OpenOnboarding();
            tutorial.NextStep();
            tutorial.NextStep();
            Assert.True(steps[1].gameObject.activeSelf && !steps[0].gameObject.activeSelf);
            tutorial.PrevStep();
            Assert.True(steps[0].gameObject.activeSelf);
            tutorial.CloseOnboarding();
            Assert.False(tutorial.OnboardingCanvas.gameObject.activeSelf);
        }

        [Fact]
        public void ThemeColoursFollowTheChosenTheme()
        {
            // Each theme component follows the controller's CurrentTheme; assigning a new preset
            // updates the camera background and both image colours without running a frame.
            var themes = Make<ThemeController>();
            themes.CurrentTheme = ScriptableObject.CreateInstance<ThemePreset>();
            themes.CurrentTheme.background = Color.red;
            var camera = Make<SetCameraColor>();
            var text = Make<SetThemeColor>(s => s.gameObject.AddComponent<Image>());
            // colorType is a private enum field, so Label is set by parsing its name on the
            // field's own type.
            var label = Make<SetThemeColor>(s => { s.gameObject.AddComponent<Image>(); Set(s, "colorType", Enum.Parse(Get<object>(s, "colorType").GetType(), "Label")); });
            EngineHost.RunFrame();
            Assert.Equal(Color.red, camera.GetComponent<Camera>().backgroundColor);
            var dark = ScriptableObject.CreateInstance<ThemePreset>();
            dark.background = Color.black; dark.text = Color.green;
            themes.CurrentTheme = dark;
            Assert.Equal(Color.black, camera.GetComponent<Camera>().backgroundColor);
            Assert.Equal(Color.green, text.GetComponent<Image>().color);
            Assert.Equal(Color.green, label.GetComponent<Image>().color);
        }
    }
}
