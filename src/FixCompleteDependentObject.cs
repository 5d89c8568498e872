/*
 * Shows one list of objects and hides the other, depending on whether the current expansion's fix
 * is complete. Start reads the saved status. If the fix is not done, it waits for the
 * fixModeComplete event. SwitchToFixedState then flips both lists and unsubscribes itself, so the
 * switch happens at most once.
 */
using System.Collections.Generic;
using UnityEngine;

public class FixCompleteDependentObject : MonoBehaviour
{
	public List<GameObject> activeOnFixComplete;

	public List<GameObject> activeOnFixIncomplete;
    private void Start()
    {
        if (SaveData.getCurrentExpansionFixStatus())
        {
            SetActiveOnFixObjects(true);
            SetActiveOnFixIncompleteObjects(false);
        }
        else
        {
            SetActiveOnFixObjects(false);
            SetActiveOnFixIncompleteObjects(true);
            // The listener is added only in the unfixed case, because an already-fixed state never
            // needs to change.
            EventManager.instance.AddEventListener("fixModeComplete", SwitchToFixedState);
        }
    }
    private void SwitchToFixedState(object e)
    {
        SetActiveOnFixObjects(true);
        SetActiveOnFixIncompleteObjects(false);
        EventManager.instance.RemoveEventListener("fixModeComplete", SwitchToFixedState);
    }
    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("fixModeComplete", SwitchToFixedState);
    }
    private void SetActiveOnFixObjects(bool setTo)
    {
        foreach (GameObject item in activeOnFixComplete)
        {
            item.SetActive(setTo);
        }
    }
    private void SetActiveOnFixIncompleteObjects(bool setTo)
    {
        foreach (GameObject item in activeOnFixIncomplete)
        {
            item.SetActive(setTo);
        }
    }
}
