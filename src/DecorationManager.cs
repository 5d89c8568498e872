/*
 * Manages the decorations of the current scene and the decorate mode. After "onLoadingComplete",
 * init runs, but only if the current expansion is fixed. It applies the equipped decorations from
 * SaveData to this scene's DecorationButtons and counts how many "decorationAddressableLoaded"
 * events to wait for. It dispatches "sceneDependentLoadCompleted" once that count is reached, or
 * right away if the count is zero. Separately, "selectedDecoration" opens the context menu.
 * "decorateButtonPressed" stores the UI button and toggles decorate mode, which shows or hides the
 * buttons and turns scene navigation off or on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PlayFab.ClientModels;

public class DecorationManager : MonoBehaviour
{
    /// <summary>
    /// True while decorate mode is on. Only EnableDecorationMode and DisableDecorationMode change
    /// it, and ToggleDecorationMode reads it.
    /// </summary>
    public bool decorationMode = false;
    public DecorationContextMenu contextMenu;
    public List<DecorationButton> decorationButtons;
    Button decorationModeButton;

    Image decorationModeButtonImage;
    public Sprite decorationModeActiveSprite;
    public Sprite decorationModeInactiveSprite;

    /// <summary>
    /// Counts the load events received during the current load. It is compared with
    /// numberOfDecorationsToLoad, and init resets it.
    /// </summary>
    int numberOfDecorationsLoaded = 0;
    int numberOfDecorationsToLoad = 0;
    /// <summary>
    /// Gate for onDecorationAddressableLoaded: events are counted only while this is true.
    /// </summary>
    bool areDecorationsLoading = false;

    /// <summary>
    /// Maps a scene name to the prefix its decoration item classes contain. init indexes this with
    /// the active scene name, so that scene must have an entry here.
    /// </summary>
    Dictionary<string, string> SceneDecorationIdPrefix = new Dictionary<string, string>() {
        {"HomeExterior","ext_" },
        {"HomeInterior_Art","int_" },
        {"SummerGarden","gdn_" },
    };

    void Start()
    {
        EventManager.instance.AddEventListener("onLoadingComplete", init);
        EventManager.instance.AddEventListener("selectedDecoration", OpenContextMenu);

        // Starting with decorate mode off hides every button and dispatches a navigation-enable
        // event, whatever the scene's initial state was.
        DisableDecorationMode();
    }

    void init(object e)
    {
        // These two listeners are added only once loading has completed, so decorate presses and
        // load events before that point are not handled here.
        EventManager.instance.AddEventListener("decorateButtonPressed", SetupDecorateButton);
        EventManager.instance.AddEventListener("decorationAddressableLoaded", onDecorationAddressableLoaded);

        numberOfDecorationsLoaded = 0;

        // Decorations are set up only when the current expansion is fixed. Otherwise this
        // component never dispatches "sceneDependentLoadCompleted".
        if (SaveData.getCurrentExpansionFixStatus())
        {

            List<string> itemClassList = new List<string>();
            string activeScene = SceneManager.GetActiveScene().name;
            string activeScenePrefix = SceneDecorationIdPrefix[activeScene];
            numberOfDecorationsToLoad = 0;

            foreach (var button in decorationButtons)
            {
                // Empty slots and buttons without a decoration load nothing, as in setEquippedDecorations.
                if (button == null || button.decoration == null) continue;
                itemClassList.Add(button.decoration.itemClass);
            }
            foreach (var decorationClasses in SaveData.equippedDecorations.Keys)
            {
                // IndexOf matches the prefix anywhere in the class name. Example: in HomeExterior,
                // with equipped classes "ext_door" and "int_lamp" and a button for "ext_door", the
                // count is 1.
                if (decorationClasses.IndexOf(activeScenePrefix) != -1 &&
                    itemClassList.Contains(decorationClasses))
                {
                    numberOfDecorationsToLoad++;
                }
            }

            // The flag is set before setEquippedDecorations, so load events that arrive during or
            // after that call are counted.
            areDecorationsLoading = numberOfDecorationsToLoad > 0;
            setEquippedDecorations();
            // With nothing to load no load event comes, so the scene's loading is complete now.
            if (!areDecorationsLoading)
            {
                EventManager.instance.DispatchEvent("sceneDependentLoadCompleted", new { });
            }
        }
    }

    /// <summary>
    /// All four listeners are removed, including the two that init adds only when loading
    /// completes.
    /// </summary>
    void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("onLoadingComplete", init);
        EventManager.instance.RemoveEventListener("selectedDecoration", OpenContextMenu);
        EventManager.instance.RemoveEventListener("decorateButtonPressed", SetupDecorateButton);
        EventManager.instance.RemoveEventListener("decorationAddressableLoaded", onDecorationAddressableLoaded);
    }

    /// <summary>
    /// For each non-null button whose decoration's item class has an equipped entry, this looks up
    /// the item ID, then its CatalogItem, and applies it. CottageData.decorations must contain
    /// every equipped ID, because the indexer is used.
    /// </summary>
    public void setEquippedDecorations()
    {
        foreach (DecorationButton decorationButton in decorationButtons)
        {
            if (decorationButton == null) continue;
            Decoration decoration = decorationButton.decoration;

            if (decoration != null && SaveData.equippedDecorations.ContainsKey(decoration.itemClass))
            {
                string itemID = SaveData.equippedDecorations[decoration.itemClass];
                CatalogItem catalogItem = CottageData.decorations[itemID];

                if (decoration != null)
                {
                    decoration.setDecoration(catalogItem);
                }
            }
        }
    }

    /// <summary>
    /// Counting stops as soon as the target is reached. Example: with 2 expected, the second event
    /// dispatches the completion event once and clears the flag, and later events are ignored.
    /// </summary>
    void onDecorationAddressableLoaded(object e)
    {
        if (areDecorationsLoading)
        {
            numberOfDecorationsLoaded++;
            if (numberOfDecorationsLoaded == numberOfDecorationsToLoad)
            {
                EventManager.instance.DispatchEvent("sceneDependentLoadCompleted", new { });
                areDecorationsLoading = false;
            }
        }
    }

    /// <summary>
    /// The event object must be a SelectedDecorationEventData. The menu is moved and opened even
    /// when no decoration is given, but buttons are built only when one is.
    /// </summary>
    void OpenContextMenu(object e)
    {
        SelectedDecorationEventData eventData = (SelectedDecorationEventData)e;
        contextMenu.contextMenuRectTransform.anchoredPosition = eventData.contextMenuPosition;
        contextMenu.Open();

        if (eventData.decoration != null)
        {
            contextMenu.CreateButtonsForItemClass(eventData.decoration.itemClass, eventData.decoration);
        }
    }

    void SetupDecorateButton(object e)
    {
        DecorateButtonPressedEventData decorateButtonData = (DecorateButtonPressedEventData)e;
        decorationModeButton = decorateButtonData.decorateButton;

        // The Image of the button's first child is cached on the first press only. Later presses
        // reuse it even if a different button is passed.
        if (decorationModeButtonImage == null)
        {
            decorationModeButtonImage = HelperMethods.GetChildren(decorationModeButton.gameObject)[0].GetComponent<Image>();
        }

        ToggleDecorationMode();
    }

    public void ToggleDecorationMode()
    {
        if (decorationMode)
        {
            DisableDecorationMode();
        }
        else
        {
            EnableDecorationMode();
        }
    }

    public void EnableDecorationMode()
    {
        decorationMode = true;
        ShowButtons();

        // The sprite is not swapped until a decorate button press has cached the image.
        if (decorationModeButtonImage != null) { decorationModeButtonImage.sprite = decorationModeActiveSprite; }

        // This component is passed as the source, and false turns scene navigation off while
        // decorating.
        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, false));
    }

    public void DisableDecorationMode()
    {
        decorationMode = false;
        HideButtons();

        if (decorationModeButtonImage != null) { decorationModeButtonImage.sprite = decorationModeInactiveSprite; }

        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, true));
    }

    public void ShowButtons()
    {
        foreach (DecorationButton decorationButton in decorationButtons)
        {
            if (decorationButton == null) continue;
            decorationButton.Show();
        }
    } 

    public void HideButtons()
    {
        foreach (DecorationButton decorationButton in decorationButtons)
        {
            if (decorationButton == null) continue;
            decorationButton.Hide();
        }
    }
}
