/*
 * Receives event-system pointer and drag events, forwards them to the CardComponent under the
 * pointer, and moves the dragged card's object so it follows the pointer. A press picks the first
 * eligible card hit and stores the pointer's offset from it. A drag start asks that card whether
 * it may move, and failing that the first draggable card of its stack, and stores the result in
 * the static DraggedInstance. Each drag frame repositions that object, and the drag end lets the
 * card pick its drop target before the state is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using SolitaireEngine;

public class DragDropCardsComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    /// <summary>
    /// World position of the pressed card at press time; used as the base when the offset shifts to
    /// another card.
    /// </summary>
    Vector3 _startPosition;
    /// <summary>
    /// Card position minus the pointer's world point, so the card keeps its grab point. For
    /// example, a card at (2, 3) and a pointer at (1.5, 3.2) give (0.5, -0.2); a later pointer at
    /// (4, 4) then places the card at (4.5, 3.8).
    /// </summary>
    Vector3 _offsetToMouse;
    /// <summary>
    /// Depth used to turn screen coordinates into world points in the card's plane.
    /// </summary>
    float _zDistanceToCamera;

    /// <summary>
    /// Shared by all instances; it is non-null only between an accepted drag start and its end.
    /// </summary>
    public static GameObject DraggedInstance;

    GameObject pointerObject;

    void Start () {
    }

    void Update () {
    }

    public void OnPointerDown (PointerEventData eventData) {
        pointerObject = null;
        List <RaycastResult> raycastResults = new List <RaycastResult>();
        EventSystem.current.RaycastAll (eventData, raycastResults);
        if (raycastResults.Count > 0) {
            for (int i = 0; i < raycastResults.Count; i++) {
                CardComponent c = raycastResults [i].gameObject.GetComponent<CardComponent>();
                if (c != null) {
                    // Hits are checked in the event system's order. An ace not on the talon is
                    // passed over only while nothing is selected, and the first card that passes
                    // receives the press.
                    if (c.stack is Talon || c.card.rank != Rank.Ace || CardComponent.SelectedInstance != null) { // conditions for ignoring original click to prioritize top foundation card
                        pointerObject = raycastResults [i].gameObject;
                        c.OnPointerDown();
                        break;
                    }
                }
            }
        }
        // No eligible card was hit, so no drag can start from this press.
        if (pointerObject == null) { return; }
        _startPosition = pointerObject.transform.position;
        _zDistanceToCamera = Mathf.Abs(_startPosition.z - Camera.main.transform.position.z);
        _offsetToMouse = _startPosition - Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera));
    }

    public void OnPointerUp (PointerEventData eventData) {
        pointerObject = null;
        // Uses the objects under the pointer at release rather than a new raycast, with the same
        // filter as the press.
        foreach (GameObject g in eventData.hovered) {
            CardComponent c = g.GetComponent<CardComponent>();
            if (c != null) {
                if (c.stack is Talon || c.card.rank != Rank.Ace || CardComponent.SelectedInstance != null) { // conditions for ignoring original click to prioritize top foundation card
                    pointerObject = g;
                    c.OnPointerUp();
                    break;
                }
            }
        }
    }

    public void OnBeginDrag (PointerEventData eventData) {
        if (pointerObject != null) {
            CardComponent c = pointerObject.GetComponent<CardComponent>();
            if (c != null) {
                if (c.OnBeginDrag()) {
                    DraggedInstance = pointerObject;
                    return;
                }
                // this next part checks down the stack for a legal drag if the card was unable to be dragged
                foreach (SolitaireEngine.Card card in c.stack.cards) {
                    CardComponent cardComponent = ((GameObject)card.gameObject).GetComponent<CardComponent>();
                    if (cardComponent.OnBeginDrag()) {
                        DraggedInstance = (GameObject)card.gameObject;
                        // The grab offset moves to this card, so it keeps its place under the pointer.
                        _offsetToMouse += DraggedInstance.transform.position - _startPosition;
                        return;
                    }
                }
            }
        }
    }

    public void OnDrag (PointerEventData eventData) {
        // Reads Input.mousePosition rather than the event data, just as the press does.
        if (Input.touchCount > 1) { // ignore if zooming
            return;
        }
        if (DraggedInstance == null) { return; }
        DraggedInstance.transform.position = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera)) + _offsetToMouse;
    }

    public void OnEndDrag (PointerEventData eventData)
    {
        // Does nothing when no card was accepted at drag start.
        if (DraggedInstance == null) { return; }
        CardComponent c = DraggedInstance.GetComponent<CardComponent>();
        if (c != null) {
            c.OnEndDrag();
        }
        DraggedInstance = null;
        // Reset so the next drag starts without a leftover shift from the stack search.
        _offsetToMouse = Vector3.zero;
    }
}
