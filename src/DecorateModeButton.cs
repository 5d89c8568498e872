/*
 * Wires a UI button to send a "decorateButtonPressed" event that carries the button itself. When
 * the saved expansion fix status is false, the button stays hidden until a "fixModeComplete" event
 * arrives. That listener removes itself the first time it fires, and again when the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecorateModeButton : MonoBehaviour
{
    void Start()
    {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(delegate { EventManager.instance.DispatchEvent("decorateButtonPressed", 
            new DecorateButtonPressedEventData() { decorateButton = btn }); });

        if (!SaveData.getCurrentExpansionFixStatus())
        {
            EventManager.instance.AddEventListener("fixModeComplete", OnFixComplete);
            gameObject.SetActive(false);
        }
    }

    void OnFixComplete(object e) 
    {
        gameObject.SetActive(true);
        EventManager.instance.RemoveEventListener("fixModeComplete", OnFixComplete);
    }

    void OnDestroy() 
    {
        EventManager.instance.RemoveEventListener("fixModeComplete", OnFixComplete);
    }
}

public class DecorateButtonPressedEventData
{
    public Button decorateButton;
}
