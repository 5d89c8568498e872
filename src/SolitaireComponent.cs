using System;
using System.Collections;
using System.Collections.Generic;
using SolitaireEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a SolGame as card sprites under this object: reads gameFile, builds the game, deals,
/// plays queued moves one by one, keeps the game time and raises the end-of-game events.
/// Subclasses pick the game class and subscribe in their own Awake.
/// </summary>
public class SolitaireComponent : MonoBehaviour
{
    public static float orthoScale = 1f;
    public static SolitaireGame solitaireName;
    public static BonusCards bonusCardsStatus = BonusCards.ON;

    public string gameFile;
    public SolGame game;
    public GameObject gameResultPopup, loseGamePopup, forfeitButton;
    public ConfirmModal restartModal, forfeitModal;
    public Text scoreText, comboText;
    public int hintIndex, undosUsed;
    public bool setHintIndexAtZero, forfeitDetectedThisGame, bonusCardColorPulseCompleted = true;
    public float pulseTime = 1f;
    public Color pulseColor = new Color(1f, 0.85f, 0.3f), pulseColorEnd = new Color(1f, 1f, 1f);
    /// <summary>
    /// Distance between fanned open cards, in card units; closed cards fan half as far.
    /// </summary>
    public float fanOffset = 0.3f;
    public TimeSpan gameTimeSpan;

    public event Action OnSolitaireComponentStart, OnNewGame, OnGameWin, OnGameForfeit, OnGameLoss,
        OnUpdateGameStats, OnCardSpriteAnimationCompleted, OnUndo, OnRedo, OnLateUpdate;

    Sprite[] sprites;
    Cardset cardset;
    bool timerPaused, gameOver, animating, boardChanged;
    GameObject dragged;
    readonly Dictionary<GameObject, Vector3> targets = new Dictionary<GameObject, Vector3>();

    void Start()
    {
        GameInfo info = new GameInfo(Resources.Load<TextAsset>(gameFile).text);
        solitaireName = (SolitaireGame)Enum.Parse(typeof(SolitaireGame), info.Get("game", "DEFAULT"));
        game = InstantiateGameClass(gameFile, info);
        game.Init(info);
        // Taps move cards inside the game too (a select auto-plays), so any move redraws and
        // ends the selection: the next tap picks its own card.
        game.OnMoveAndBuild += (from, index, to) => { boardChanged = true; CardComponent.SelectedInstance = null; };
        game.OnTalonDeal += () => boardChanged = true;
        // A TriPeaks tap is a play: a refused one ends the selection as a made one does.
        if (solitaireName == SolitaireGame.TRIPEAKS)
            game.OnAutoPlayToFoundation += stack => CardComponent.SelectedInstance = null;
        SolitaireCardDesignSelector designs = GetComponent<SolitaireCardDesignSelector>();
        if (designs != null)
            designs.LoadCardDesigns(this, out sprites, out cardset);
        // Each stack's own object is its placeholder: a card component with index -1.
        foreach (SolStack stack in game.stacks)
            stack.gameObject = MakeCardObject(stack, new Card(), -1);
        OnSolitaireComponentStart?.Invoke();
        NewGame(0);
        // The board saved for a reload is used once.
        SolitaireStateCache cache = GetComponent<SolitaireStateCache>();
        if (cache != null)
        {
            cache.LoadGameStateFromCache();
            cache.ClearGameStateFromCache(solitaireName);
        }
    }

    /// <summary>
    /// The game class for a game file: the file's variant, else the plain rules engine.
    /// </summary>
    protected virtual SolGame InstantiateGameClass(string file, GameInfo gameInfo)
    {
        switch (gameInfo.Get("variant", ""))
        {
            case "freecell": return new SolGame_freecell();
            case "pyramid": return new SolGame_pyramid();
            case "spider": return new SolGame_spider();
            default: return new SolGame();
        }
    }

    GameObject MakeCardObject(SolStack stack, Card card, int index)
    {
        GameObject go = new GameObject();
        go.transform.SetParent(transform);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<CardComponent>().Init(game, stack, card, index);
        return go;
    }

    /// <summary>
    /// seed 0 deals any game; another number always deals the same one.
    /// </summary>
    public void NewGame(int seed = 0)
    {
        game.NewGame(seed);
        // A deal that the board cached for a reload replaces is no game played.
        StatsComponent stats = GetComponent<StatsComponent>();
        if (stats != null && !SolitaireStateCache.cache.ContainsKey(solitaireName))
            stats.IncrementGamesPlayed(gameFile);
        gameTimeSpan = TimeSpan.Zero;
        undosUsed = 0;
        gameOver = false;
        timerPaused = false;
        UpdateSprites(false);
        OnNewGame?.Invoke();
        OnUpdateGameStats?.Invoke();
    }

    public void ForfeitGame()
    {
        gameOver = true;
        OnGameForfeit?.Invoke();
    }

    public void PauseTimer()
    {
        timerPaused = true;
    }

    public void UnpauseTimer()
    {
        timerPaused = false;
    }

    public void MoveAndBuild(SolStack from, int cardIndex, SolStack to)
    {
        game.MoveAndBuild(from, cardIndex, to);
        TriggerAutoPlay();
    }

    public void ReshuffleAndDeal()
    {
        game.ReshuffleAndDeal();
        TriggerAutoPlay();
    }

    public void Undo()
    {
        if (!game.Undo())
            return;
        UpdateSprites(false);
        OnUndo?.Invoke();
        OnUpdateGameStats?.Invoke();
    }

    public void Redo()
    {
        if (!game.Redo())
            return;
        UpdateSprites(false);
        OnRedo?.Invoke();
        OnUpdateGameStats?.Invoke();
    }

    /// <summary>
    /// After a player's move: cards glide to their places, stats refresh, and the end of the game
    /// is checked. An open ace on top of a stack is queued to an empty foundation that takes it;
    /// the variant's automatic moves follow from Update.
    /// </summary>
    public void TriggerAutoPlay()
    {
        boardChanged = false;
        game.AceToFoundationMove();
        UpdateSprites(true);
        OnUpdateGameStats?.Invoke();
        CheckGameEnd();
    }

    /// <summary>
    /// After a board is loaded: new card objects for the loaded cards, then the board is shown.
    /// </summary>
    public void Recalculate()
    {
        gameOver = false;
        UpdateSprites(false);
        OnUpdateGameStats?.Invoke();
    }

    public void SaveGameState()
    {
        SolitaireStateCache cache = GetComponent<SolitaireStateCache>();
        if (cache != null)
            cache.SaveGameStateToCache();
    }

    void CheckGameEnd()
    {
        if (gameOver)
            return;
        if (game.IsWon())
        {
            gameOver = true;
            PauseTimer();
            StatsComponent stats = GetComponent<StatsComponent>();
            if (stats != null)
                stats.IncrementGamesWon(gameFile);
            if (gameResultPopup != null)
            {
                gameResultPopup.SetActive(true);
                StartCoroutine(showEndGameCanvasGroup(gameResultPopup.GetComponent<CanvasGroup>()));
            }
            OnGameWin?.Invoke();
        }
        else if (game.IsLoss())
        {
            gameOver = true;
            PauseTimer();
            OnGameLoss?.Invoke();
        }
    }

    /// <summary>
    /// Places every card of every stack, fanning the last showCards cards (all when -1), and
    /// removes the objects of cards no longer on the board. animate lets cards glide there.
    /// </summary>
    public void UpdateSprites(bool animate)
    {
        HashSet<GameObject> onBoard = new HashSet<GameObject>();
        foreach (SolStack stack in game.stacks)
        {
            Vector3 pos = new Vector3(stack.x, stack.y, 0f) * orthoScale;
            GameObject holder = (GameObject)stack.gameObject;
            holder.transform.position = pos;
            holder.GetComponent<SpriteRenderer>().sprite = stack.noPlaceholder || stack.hidden ? null : Face(null);
            Vector3 step = stack.orientation == StackOrientation.Vertical ? new Vector3(0f, -1f, 0f) : new Vector3(1f, 0f, 0f);
            int firstFanned = stack.showCards < 0 ? 0 : Math.Max(0, stack.Count - stack.showCards);
            for (int i = 0; i < stack.Count; i++)
            {
                Card card = stack[i];
                if (i > firstFanned)
                    pos += step * (fanOffset * orthoScale * (stack[i - 1].open ? 1f : 0.5f));
                pos.z = -0.01f * (i + 1);
                GameObject go = card.gameObject as GameObject;
                if (go == null)
                    card.gameObject = go = MakeCardObject(stack, card, i);
                go.GetComponent<CardComponent>().Init(game, stack, card, i);
                go.GetComponent<SpriteRenderer>().sprite = stack.hidden ? null : Face(card);
                targets[go] = pos;
                if (!animate)
                    go.transform.position = pos;
                onBoard.Add(go);
            }
        }
        foreach (GameObject go in new List<GameObject>(targets.Keys))
            if (!onBoard.Contains(go))
            {
                targets.Remove(go);
                Destroy(go);
            }
        animating = true;
    }

    Sprite Face(Card card)
    {
        if (sprites == null)
            return null;
        return sprites[card == null ? Cardset.Placeholder : cardset.GetIndex(card)];
    }

    void Update()
    {
        if (game == null)
            return;
        if (!timerPaused && !gameOver)
            gameTimeSpan += TimeSpan.FromSeconds(Time.deltaTime);
        if (boardChanged)
            TriggerAutoPlay();
        // A card let go where no stack is near glides back to its place.
        if (dragged != null && DragDropCardsComponent.DraggedInstance == null)
            animating = true;
        dragged = DragDropCardsComponent.DraggedInstance;
        if (animating)
        {
            bool done = true;
            foreach (KeyValuePair<GameObject, Vector3> pair in targets)
            {
                if (pair.Key == DragDropCardsComponent.DraggedInstance)
                    continue;
                Transform t = pair.Key.transform;
                Vector3 d = pair.Value - t.position;
                if (d.magnitude < 0.01f)
                    t.position = pair.Value;
                else
                {
                    t.position += d * 0.5f;
                    done = false;
                }
            }
            if (!done)
                return;
            animating = false;
            OnCardSpriteAnimationCompleted?.Invoke();
        }
        if (game.HasQueuedMoves())
        {
            game.PlayQueuedMove();
            TriggerAutoPlay();
        }
        else
            game.OnUpdate();
    }

    void LateUpdate()
    {
        OnLateUpdate?.Invoke();
    }

    /// <summary>
    /// Fades a popup in after a delay; a negative value takes the default.
    /// </summary>
    public IEnumerator showEndGameCanvasGroup(CanvasGroup group, float delay = 0.5f, float duration = 0.5f)
    {
        if (delay < 0f) delay = 0.5f;
        if (duration < 0f) duration = 0.5f;
        group.alpha = 0f;
        yield return new WaitForSeconds(delay);
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            group.alpha = t / duration;
            yield return null;
        }
        group.alpha = 1f;
    }

    /// <summary>
    /// Tints the stack's top card to color, then to colorEnd, then back to plain, over time seconds.
    /// </summary>
    public IEnumerator pulseColorOfTopCardInStack(SolStack stack, float time, Color color, Color colorEnd)
    {
        bonusCardColorPulseCompleted = false;
        SpriteRenderer sprite = ((GameObject)stack.TopCard().gameObject).GetComponent<SpriteRenderer>();
        sprite.color = color;
        yield return new WaitForSeconds(time / 2f);
        sprite.color = colorEnd;
        yield return new WaitForSeconds(time / 2f);
        sprite.color = new Color(1f, 1f, 1f);
        bonusCardColorPulseCompleted = true;
    }
}
