/*
 * Per-card behaviour for a solitaire table. It turns the presses, releases and drags forwarded to
 * it into selections, double taps, talon deals and move requests on the SolGame and the parent
 * SolitaireComponent. The static SelectedInstance is the single selection shared by all cards, and
 * each path that completes or abandons a gesture clears it. Init must run before AddPosition and
 * Start before any gesture, because they create the position list and find the parent component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SolitaireEngine;

public class CardComponent : MonoBehaviour {
    public SolGame game;
    public SolStack stack;
    public Card card;
    private float lastTapTime;
    public int cardIndex;
    /// <summary>
    /// Holds the most recent positions, oldest first; AddPosition caps it at delayFollow entries.
    /// </summary>
    private List<Vector3> previousPositions;
    /// <summary>
    /// With 2, adding A, B and C leaves B and C in the list, and PreviousPosition then returns B.
    /// </summary>
    private static int delayFollow = 2;
    /// <summary>
    /// Shared by every card, so at most one card is selected at a time; null means nothing is
    /// selected.
    /// </summary>
    static public GameObject SelectedInstance;
    private SolitaireComponent sol;

    public void Init (SolGame g, SolStack s, Card c, int index) {
        this.name = c.GetNotation();
        this.game = g;
        this.stack = s;
        this.card = c;
        this.cardIndex = index;
        this.previousPositions = new List<Vector3>();
    }

    public void AddPosition (Vector3 pos) {
        this.previousPositions.Add(pos);
        while (this.previousPositions.Count > delayFollow) {
            this.previousPositions.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns the oldest stored position once the list is full; until then it falls back to the
    /// card's current position.
    /// </summary>
    public Vector3 PreviousPosition () {
        if (this.previousPositions.Count >= delayFollow) {
            return this.previousPositions [0];
        }
        return this.GetComponent<SpriteRenderer>().transform.position;
    }

    void Start ()
    {
        // The collider is added at runtime so raycasts can hit the card. sol is found here and
        // every gesture handler uses it, so no gesture may arrive before Start.
        this.gameObject.AddComponent <BoxCollider2D>();
        this.gameObject.layer = 1;
        sol = this.GetComponentInParent<SolitaireComponent>();
    }
        
    void Update ()
    {
    }

    public void OnPointerDown () {
        if (game.IsWon() || game.HasQueuedMoves()) { return; }

            // treat click down as if it's a card selection if we are not able to double click it
            if (SelectedInstance != null || game.CanMove(this.stack, this.cardIndex)) { // this check should be first for foundation->tableau moves
            OnSelectCard();
        } else {
            // Reached only when nothing is selected and this card can't move; OnTapCard then acts
            // only for a talon card.
            OnTapCard();
        }
    }

    public void OnPointerUp () {
        // With pointer-up selection on, releasing over the selected card runs OnSelectCard's
        // same-card branch, where the press's own time counts as the previous tap.
        if (game.enablePointerUpCardSelection == false) {
            return;
        }
        if (game.IsWon() || game.HasQueuedMoves()) { return; }
        
        if (this.gameObject.Equals (SelectedInstance)) {
            OnSelectCard();
        }
    }

    public bool OnBeginDrag () {
        // Starting a drag drops any tap selection, so the drag can't later finish as a two-tap
        // move.
        SelectedInstance = null;
        if (game.IsWon() || game.HasQueuedMoves()) { return false; }
        return game.CanMove (this.stack, this.cardIndex);
    }

    public void OnEndDrag () {
        SelectedInstance = null;
        if (game.HasQueuedMoves()) { return; }
        SolStack hoveredStack = null;
        float pointDistanceFromSelf = 0f;
        Vector3 selfPos = this.gameObject.transform.position;
        // Finds the nearest card of another stack among the siblings under the same parent, within
        // one orthoScale of this card. For example, with orthoScale 1.5 a card 1.2 away beats one
        // 1.4 away, and a card 1.6 away is ignored.
        for (int i = 0; i < this.transform.parent.childCount; i++) {
            GameObject childObject = this.transform.parent.GetChild (i).gameObject;
            CardComponent other = childObject.GetComponent<CardComponent>();
            // Skips objects without this component, cards with index -1, cards of the dragged
            // card's own stack, and the dragged card itself.
            if (other == null
                || other.cardIndex == -1
                || stack.Equals(other.stack)
                || other.card.Equals(card)) {
                continue;
            }
            Vector3 pointPos = childObject.transform.position;
            float pointDist = Vector3.Distance (selfPos, pointPos);
            if (pointDist < 1 * SolitaireComponent.orthoScale) {
                // The hoveredStack == null test admits the first candidate, since
                // pointDistanceFromSelf starts at 0.
                if (pointDist < pointDistanceFromSelf || hoveredStack == null) {
                    pointDistanceFromSelf = pointDist;
                    hoveredStack = other.stack;
                }
            }
        }
        // The card was dropped away from every card, so no move is requested.
        if (hoveredStack == null) {
            return;
        }
        sol.MoveAndBuild (this.stack, this.cardIndex, hoveredStack);
    }

    void OnTapCard ()
    {
        if (game.IsWon() || game.HasQueuedMoves()) { return; }
        // This is an exact type comparison, so a subclass of Talon does not deal.
        if (stack.GetType() == typeof(Talon)) {
            sol.ReshuffleAndDeal();
        }
    }

    void OnSelectCard ()
    {
        // The time is recorded before the won/queued check, so even an ignored tap becomes the
        // previous tap.
        float tapTime = Time.time;
        float previousTapTime = lastTapTime;
        lastTapTime = tapTime;
        if (game.IsWon() || game.HasQueuedMoves()) { return; }
        
        if (this.gameObject.Equals(SelectedInstance)) {
            // In seconds. Taps at 10.0 and 12.5 are 2.5 apart and count as a double tap; taps at
            // 10.0 and 15.0 drop the selection instead.
            float doubleclickThreshold = 4;
            float timeSinceLastClick = tapTime - previousTapTime;
            if (timeSinceLastClick > doubleclickThreshold) { // not a doubletap
                SelectedInstance = null;
                return;
            }
            // In this branch SelectedInstance is this card, so cardStack is this card's stack.
            CardComponent cc = SelectedInstance.GetComponent<CardComponent>();
            SolStack cardStack = cc.stack;
            // this needs to be before dealing the next cards
            game.OnClickCard(cardStack);
            sol.UpdateSprites(false);
            sol.TriggerAutoPlay();
            SelectedInstance = null;
        } else if (SelectedInstance != null && this.gameObject != null) {
            CardComponent cc1 = SelectedInstance.GetComponent<CardComponent>();
            if (game.CanMove(cc1.stack, cc1.cardIndex)) {
                CardComponent cc2 = this.gameObject.GetComponent<CardComponent>();
                sol.MoveAndBuild(cc1.stack, cc1.cardIndex, cc2.stack);
            }
            SelectedInstance = null;
        } else {
            // On a first tap, only a movable card becomes selected.
            if (game.CanMove(this.stack, this.cardIndex)) {
                SelectedInstance = this.gameObject;
                game.OnSelectCard();
            } else {
                SelectedInstance = null;
            }
        }
    }
}
