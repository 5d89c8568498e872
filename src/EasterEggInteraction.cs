/*
 * Turns short taps on the scene into easter egg triggers. Update records the pointer position on
 * press. On release, it treats the gesture as a click when the pointer moved no more than
 * clickThreshold, raycasts at that point, keeps the collider on the highest layer and calls playEE
 * through IEEToggle or IClickToPlay according to its tag. Input is ignored while the pointer is
 * over UI, and releases are ignored while any setSceneNavigation lock is held.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class EasterEggInteraction : MonoBehaviour
{
    [SerializeField] float clickThreshold = 0.3f;

    private int highLayer;
    private Collider2D highestCollider;
    private string highTag;
    private Vector2 MouseDownPos;
    /// <summary>
    /// Keys of callers that have disabled scene navigation; because it is a HashSet, disabling
    /// twice with one key needs only one enable to undo.
    /// </summary>
    private HashSet<object> sceneNavLocks = new HashSet<object>();

    private void Start()
    {
        ResetHighestVars();
    }

    void ResetHighestVars()
    {
        highLayer = -1;
        highestCollider = null;
        highTag = "";
    }

    private void OnEnable()
    {
        EventManager.instance.AddEventListener("setSceneNavigation", ProcessEnableEvent);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveEventListener("setSceneNavigation", ProcessEnableEvent);
    }

    void ProcessEnableEvent(object o)
    {
        ProcessEnableEvent(o as SceneNavEnableEvent);        
    }

    /// <summary>
    /// Navigation counts as locked until every key that disabled it has re-enabled it; removing an
    /// unknown key changes nothing.
    /// </summary>
    void ProcessEnableEvent(SceneNavEnableEvent navEvent)
    {
        if (!navEvent.enableSceneNavigation)
        {
            sceneNavLocks.Add(navEvent.keyObject);
            return;
        }

        sceneNavLocks.Remove(navEvent.keyObject);
    }

    bool isSceneNavigationLocked()
    {
        return sceneNavLocks.Count > 0;        
    }

    // Update is called once per frame
    void Update()
    {
        // Returning here also skips recording a press that starts over UI, so MouseDownPos keeps
        // its previous value.
        if (IsPointerOverUIObject()) { return; }
        // on mouse down - grab mouse pos to calculate a diff 
        if (Input.GetMouseButtonDown(0))
        {
            var screenPoint = UnityEngine.Camera.main.ScreenToViewportPoint(Input.mousePosition);
            MouseDownPos = new Vector2(screenPoint.x, screenPoint.y);
        }

        // on mouse up - calculate the diff (click or drag?) - if it's a click, trigger ray, else do nothing
        if (Input.GetMouseButtonUp(0))
        {
            if(isSceneNavigationLocked())
            {
                return;
            }

            var screenPoint = UnityEngine.Camera.main.ScreenToViewportPoint(Input.mousePosition);
            Vector2 MouseUpPos = new Vector2(screenPoint.x, screenPoint.y);
            // Positions are in viewport units (0 to 1 across the screen), so the threshold is a
            // fraction of the screen: a press at (0.5, 0.5) and a release at (0.6, 0.7) differ by
            // about 0.22, which counts as a click.
            if (Vector2.Distance(MouseDownPos, MouseUpPos) <= clickThreshold)
            {

                Vector3 worldPoint = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector2 worldPos = new Vector2(worldPoint.x, worldPoint.y);
                // A zero direction returns the colliders that overlap the point itself.
                RaycastHit2D[] hits = Physics2D.RaycastAll(worldPos, Vector2.zero);
                if (hits.Length != 0)
                {
                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].collider != null)
                        {
                            var selectedCollider = hits[i].collider;
                            
                            // The strict comparison keeps the first hit found when several hits
                            // share the highest layer.
                            if(selectedCollider.gameObject.layer > highLayer)
                            {
                                highestCollider = hits[i].collider;
                                highLayer = hits[i].collider.gameObject.layer;
                                highTag = hits[i].collider.gameObject.tag;
                            }
                        }
                    }

                    switch (highTag)
                    {
                        case "InteriorToggleEE":
                            highestCollider.transform.gameObject.GetComponent<IEEToggle>().playEE();
                            break;
                        case "InteriorClickToPlayEE":
                            highestCollider.transform.gameObject.GetComponent<IClickToPlay>().playEE();
                            break;
                    }
                }

                // Resetting after each click keeps one click's choice from affecting the next
                // comparison.
                ResetHighestVars();
            }
        }
    }

    private bool IsPointerOverUIObject()
    {   
        PointerEventData eventDataCurrentPosition = new(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
