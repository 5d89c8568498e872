using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/* This script is to be placed on any colliders that the player needs to click on in order to navigate to another scene.
 * For ease of use, the scene name needs to be assigned in the Inspector tab once the script has been applied. */
public class SceneNavCollider : MonoBehaviour
{
    public string sceneToNavigateTo; // The name of the scene the player will switch to after clicking on the collider.

    /// <summary>
    /// Each caller that disables navigation adds its own key object. Navigation resumes only after
    /// every key has been released. Adding the same key twice counts once, so one enable event
    /// releases it.
    /// </summary>
    private HashSet<object> sceneNavLocks = new HashSet<object>();

    /// <summary>
    /// Locks are only tracked while enabled, so events sent while disabled are not seen.
    /// EventManager.instance must already exist here.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddEventListener("setSceneNavigation", ProcessEnableEvent);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveEventListener("setSceneNavigation", ProcessEnableEvent);
    }

    private void ProcessEnableEvent(object o)
    {
        // The payload must be a SceneNavEnableEvent.
        ProcessEnableEvent(o as SceneNavEnableEvent);
    }

    private void ProcessEnableEvent(SceneNavEnableEvent navEvent)
    {
        if (navEvent.enableSceneNavigation == false)
        {
            sceneNavLocks.Add(navEvent.keyObject);
        }
        else
        {
            sceneNavLocks.Remove(navEvent.keyObject);
        }
    }

    /**
    * Returns if scene navigation should be disabled because at least one lock is active
    */
    private bool isSceneNavigationLocked()
    {
        return sceneNavLocks.Count > 0;
    }

    private void Update()
    {
        // Clicks on UI are ignored so that a button drawn over the scene does not also navigate.
        if (IsPointerOverUIObject())
        {
            return;
        }

        // If the player clicks anywhere on the screen, this loops through all obejcts in the player's line of sight.
        // This is in order to detect if the collider that this script is attached to was clicked.
        // If the collider was clicked, the player then moves on to the scene.
        if (Input.GetMouseButtonDown(0))
        {
            if (isSceneNavigationLocked())
            {
                return;
            }

            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-direction ray returns the collider under the cursor. Every instance runs
            // Update, so each one loads only when the hit is its own collider.
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(worldPoint.x, worldPoint.y), Vector2.zero);
            if (hit.collider != null && hit.collider.gameObject == gameObject)
            {
                var loaderSettings = new LoaderSettings
                {
                    loaderPreset = LoaderPreset.COTTAGE,
                    nextScenes = new[] {sceneToNavigateTo}
                };

                if (sceneToNavigateTo == "HomeInterior_Art")
                {
                    loaderSettings.sceneDependentLoad = SaveData.fixStatus.Cottage;
                }

                if (sceneToNavigateTo == "WritingDesk")
                {
                    // Saved before loading so that WritingDesk can return to the scene it came
                    // from.
                    PlayerPrefs.SetString("WritingDeskPrevScene", SceneManager.GetActiveScene().name);
                }

                LoaderManager.instance.Load(loaderSettings);
            }
        }
    }

    private bool IsPointerOverUIObject()
    {
        // Reference Unity docs for IsPointerOverGameObject.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition , results);
        return results.Count > 0;
    }
}

/// <summary>
/// keyObject identifies one lock and is matched by HashSet equality.
/// </summary>
public class SceneNavEnableEvent
{
    public object keyObject;
    public bool enableSceneNavigation;

    public SceneNavEnableEvent(object keyObject, bool enableSceneNavigation)
    {
        this.keyObject = keyObject;
        this.enableSceneNavigation = enableSceneNavigation;
    }
}
