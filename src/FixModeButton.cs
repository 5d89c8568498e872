/*
 * A button that starts fix mode while the current expansion is still unfixed. If the expansion is
 * already fixed, it destroys itself in Start. Otherwise, each click dispatches
 * "fixModeButtonPressed" with its Button, and it destroys itself when "fixModeComplete" arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class FixModeButton : MonoBehaviour
{
    private void Start()
    {
        if (SaveData.getCurrentExpansionFixStatus())
        {
            OnFixComplete(new { });
        }
        else
        {
            Button btn = GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                EventManager.instance.DispatchEvent("fixModeButtonPressed", new FixButtonPressedEventData() { fixButton = btn });
            });

            EventManager.instance.AddEventListener("fixModeComplete", OnFixComplete);
        }
    }

    private void OnFixComplete(object e)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// This runs on both paths, including the fixed one where the listener was never added.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("fixModeComplete", OnFixComplete);
    }
}

public class FixButtonPressedEventData
{
    public Button fixButton;
}
