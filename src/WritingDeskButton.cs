/*
 * Handles a button that opens the writing desk scene. At Start, the button hides itself unless the
 * player owns the "int_deskchair" decoration or the "garden_entitlement_key" inventory item. A
 * click saves the current scene name in PlayerPrefs and then loads "WritingDesk" with the cottage
 * loader preset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WritingDeskButton : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // When ownedDecorations is null, the button stays visible and the inventory is not
        // checked.
        if (SaveData.ownedDecorations != null && !SaveData.ownedDecorations.ContainsKey("int_deskchair") && !InventoryContainsItemWithId("garden_entitlement_key"))
        {
            gameObject.SetActive(false);
        }

        gameObject.GetComponent<Button>().onClick.AddListener(onClick);
    }

    public void onClick()
    {   
        //Save so we return to where we were
        PlayerPrefs.SetString("WritingDeskPrevScene", SceneManager.GetActiveScene().name);

        //Load WD
        LoaderSettings loaderSettings = new LoaderSettings();
        loaderSettings.loaderPreset = LoaderPreset.COTTAGE;
        loaderSettings.nextScenes = new string[] { "WritingDesk" };
        LoaderManager.instance.Load(loaderSettings);
    }

    bool InventoryContainsItemWithId(string id)
    {
        foreach (PlayFab.ClientModels.ItemInstance item in SaveData.userInventory)
        {
            if (item.ItemId == id)
            {
                return true;
            }
        }
        return false;
    }
}
