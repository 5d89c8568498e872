/*
 * Shows the dialog that sells the fix for one broken decoration. FixDialogButton dispatches
 * "showFixDialog"; init fills in the price from the catalog item and the text, thumbnail, arrow
 * and position from the event's FixSettings, then shows the dialog. A second event for the same
 * decoration closes it instead. onBuyButtonClicked buys through PlayfabUtils. On success, the
 * dialog closes, the fix animation events fire, and SaveData's owned and equipped maps are updated
 * and saved.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Event payload built by FixDialogButton.onClick for "showFixDialog".
/// </summary>
public class ShowFixDialogEventData
{
    public string decorationID;
    public CleanupHelper cleanupHelper;
    public FixSettings decorationFixSettings;
    public GameObject fixButton;
}

public class FixDialog : MonoBehaviour {

    [SerializeField] Button fixDialogButton;
    CatalogItem decorationData;
    CleanupHelper cleanupHelper;
    GameObject myFixDialogButton;

    public TextMeshProUGUI price;
    public TextMeshProUGUI description;
    public TextMeshProUGUI fixButtonText;

    public Image thumbnail;
    public List<Sprite> thumbnailOptions;

    public List<GameObject> arrowOptions;

    public GameObject fixOverlay;

    /// <summary>
    /// ID of the decoration the dialog is showing. closeFixDialog sets it to "", which lets init
    /// tell a repeated tap on the same decoration from a new one.
    /// </summary>
    string decorationID;

    /// <summary>
    /// Blocks further purchase attempts while one is pending. Both the success callback and the
    /// error callback clear it.
    /// </summary>
    bool buyButtonLocked = false;

    void Start () {
        EventManager.instance.AddEventListener("showFixDialog", init);
        // The dialog starts hidden, and init is what shows it.
        this.gameObject.SetActive(false);
    }

    void init (object e) {

        ShowFixDialogEventData showFixDialogEventData = (ShowFixDialogEventData)e;

        // A second event for the decoration already showing closes the dialog.
        if(decorationID == showFixDialogEventData.decorationID) {
            closeFixDialog();
            return;
        }

        decorationID = showFixDialogEventData.decorationID;
        if(fixOverlay != null) {
            fixOverlay.SetActive(true);
        }
        CatalogItem itemData = null;
        // If the ID is not in the catalog, the dialog stays hidden, but decorationID and the
        // overlay have already been set above.
        if( CottageData.itemCatalog.TryGetValue(decorationID, out itemData)){
            decorationData = itemData;
            cleanupHelper = showFixDialogEventData.cleanupHelper;
            myFixDialogButton = showFixDialogEventData.fixButton;

            // Handhelds with a diagonal under 7 inches use the mobile position. Example: 1080x2340
            // pixels at 440 dpi is about 2.45 by 5.32 inches, a diagonal of about 5.86, so the
            // mobile position is used.
            if (SystemInfo.deviceType == DeviceType.Handheld && DeviceDiagonalSizeInInches() < 7)
            {
                transform.localPosition = showFixDialogEventData.decorationFixSettings.mobileDialogPosition;
            }
            else
            {
                transform.localPosition = showFixDialogEventData.decorationFixSettings.dialogPosition;
            }
            // The item must have a price in CottageData.virtualCurrency, because the dictionary
            // indexer is used.
            price.text = decorationData.VirtualCurrencyPrices[CottageData.virtualCurrency].ToString();
            description.text = showFixDialogEventData.decorationFixSettings.fixDialogText;
            fixButtonText.text = showFixDialogEventData.decorationFixSettings.buttonText;

            // The thumbnail enum value is used as an index, so thumbnailOptions must be in the
            // same order as the enum.
            thumbnail.sprite = thumbnailOptions[(int) showFixDialogEventData.decorationFixSettings.thumbnail];

            // Only the arrow whose index equals the arrowDirection value is shown; all the others
            // are hidden.
            for(int i = 0; i < arrowOptions.Count; i++){
                if(i == (int) showFixDialogEventData.decorationFixSettings.arrowDirection)
                    arrowOptions[i].SetActive(true);
                else
                    arrowOptions[i].SetActive(false);
            }
            

            fixDialogButton.interactable = true;
            

            this.gameObject.SetActive(true);            
        }

        

    }

    public void onBuyButtonClicked(){

        if (buyButtonLocked) return;
        buyButtonLocked = true;
	    PlayfabUtils.PurchaseItem(decorationData,
		     (result) => {
				Debug.Log(result);
		        onPurchaseComplete();
                buyButtonLocked = false;
		    },
            (error) => {
                    Debug.LogError(error.ErrorMessage);
                    closeFixDialog();
                    buyButtonLocked = false;
            },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    /// <summary>
    /// The dialog closes first, then the animation and ambient events fire and the cleanup
    /// animations run. SaveData is updated last.
    /// </summary>
    void onPurchaseComplete(){
		closeFixDialog();
        EventManager.instance.DispatchEvent("onFixAnimationStart", new FixAnimationEvent(){decorationName = decorationData.ItemClass});
        EventManager.instance.DispatchEvent("fadeOutAmbient", new { });
        cleanupHelper.runAnimations();
        // The item ID is appended to the owned list for its class, creating the list the first
        // time, and then becomes that class's equipped item. PlayfabUtils.saveEquippedDecorations
        // then saves the equipped map.
        if(!SaveData.ownedDecorations.ContainsKey(decorationData.ItemClass))
            SaveData.ownedDecorations.Add(decorationData.ItemClass, new List<string>());

        SaveData.ownedDecorations[decorationData.ItemClass].Add(decorationData.ItemId);

        if(!SaveData.equippedDecorations.ContainsKey(decorationData.ItemClass))
            SaveData.equippedDecorations.Add(decorationData.ItemClass, decorationData.ItemId);
        else
            SaveData.equippedDecorations[decorationData.ItemClass] = decorationData.ItemId;
        PlayfabUtils.saveEquippedDecorations();
    }

    public void closeFixDialog(){
        // Clearing the ID means the next "showFixDialog" opens the dialog even for the same
        // decoration.
        decorationID = "";
        this.gameObject.SetActive(false);
        if(fixOverlay != null) {
            fixOverlay.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("showFixDialog", init);
    }

    /// <summary>
    /// Screen.dpi is 0 when Unity cannot determine it. The float divisions then give infinity, the
    /// diagonal is not under 7, and callers take the desktop branch.
    /// </summary>
    private static float DeviceDiagonalSizeInInches()
    {
        float screenWidthInches = Screen.width / Screen.dpi;
        float screenHeightInches = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidthInches, 2) + Mathf.Pow(screenHeightInches, 2));
        return diagonalInches;
    }
}
