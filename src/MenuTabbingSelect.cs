using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

// Intended to be attached to the panel containing the ui objects, the array will be placed in by tab order for ease of use.
public class MenuTabbingSelect : MonoBehaviour
{
    public bool allowEnterButton;
    /// <summary>
    /// -1 means nothing is selected yet, so the first Tab selects index 0.
    /// </summary>
    private int currentlySelectedIndex = -1;

    public List<GameObject> selectableUIObjects;
    public Button enterButton;

    void Update()
    {
        // Cycle through selected ui objects. This does not cycle fully with mouse and keyboard,
        // it only cycles according to any last-known mouse selection.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            currentlySelectedIndex++;

            // Wraps to the first object after the last one.
            if (currentlySelectedIndex >= selectableUIObjects.Count)
            {
                currentlySelectedIndex = 0;
            }

            // An empty list throws here.
            EventSystem.current.SetSelectedGameObject(selectableUIObjects[currentlySelectedIndex], null);
        }
        
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Return only fires when enterButton is assigned, is interactable, and
            // allowEnterButton is set.
            if (enterButton && enterButton.interactable && allowEnterButton)
            {
                enterButton.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Syncs the tab position to a clicked object. An object not in the list gives -1, so the next
    /// Tab restarts at 0.
    /// </summary>
    public void SetTabViaSelection(GameObject invokingObject)
    {
        currentlySelectedIndex = selectableUIObjects.IndexOf(invokingObject);
    }
}
