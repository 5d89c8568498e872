/*
 * Drives the expansion selection screen. On Start it checks whether the current Addressables label
 * needs a download, shows the cottage view, then restores the garden view if that was the last
 * expansion entered. Switching view raises onSwitchExpansionView and rebuilds the Enter and Buy
 * buttons, and a non-cottage expansion is first checked against the PlayFab inventory and purchase
 * receipts. The Enter button stays disabled until the size check or the download ends in
 * ReadyToContinue, and Update shows progress while downloadingBundle is set.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;
using Cottage.IAP;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Cottage
{
    public class Portal : MonoBehaviour
    {
        public delegate void OnSwitchExpansionView(Expansion e);

        public GameObject SignUpPanel;
        public GameObject SpotArtGroup;
        public Button SignUpButton;
        /// <summary>
        /// Sizes above this many bytes start a full download; at or below it the Enter button is
        /// enabled at once.
        /// </summary>
        public long DownloadThreshold = 500; //In Bytes

        public Button EnterSceneButton;
        public TMP_Text EnterSceneButtonText;
        public Button BuyExpansionButton;
        public TextMeshProUGUI loadingProgress;

        public AssetLabelReference cottageAssetLabelReference;
        public AssetLabelReference gardenAssetLabelReference;

        /// <summary>
        /// The label that the next size check and download use; it starts as the cottage label and
        /// becomes the garden label once a purchased garden is set up.
        /// </summary>
        private AssetLabelReference currentAssetLabelReference;

        AsyncOperationHandle addressableBundleDownload;
        AsyncOperationHandle<long> downloadSizeReturn;

        bool downloadingBundle = false;

        public event OnSwitchExpansionView onSwitchExpansionView;

        public List<Button> ThumbButtons = new List<Button>();

        void Start()
        {
            Initialize();

            // Runs after Initialize so that a saved garden choice replaces the cottage view
            // Initialize set up.
            ViewLastExpansionSelected();
        }

        void Initialize()
        {
            //If player is signed in as anonymous we let them get the demo experience, but to save data and play in-depth on a handheld device we must sign them up.
            if (PlayerSignedInAnonOnMobile)
            {
                SignUpButton.gameObject.SetActive(true);
            }
            
            HideSpotArtForRestrictiveAspectRatios();

            currentAssetLabelReference = cottageAssetLabelReference;

            startCottageUpdateDownload();

            SwitchView(Expansion.Cottage);

            StartCoroutine(PortalECardCheck.GreetingCardBonusCheck());
        }

        void ViewLastExpansionSelected()
        {
            // With no saved value, or with a saved "cottage", the cottage view from Initialize
            // stays.
            if (!PlayerPrefs.HasKey("LastEnteredExpansion"))
                return;
            
            if (PlayerPrefs.GetString("LastEnteredExpansion") == "garden")
                SwitchView(Expansion.Garden);
        }


        bool PlayerSignedInAnonOnMobile
        {
            // True only when the stored flag equals 1 and the device is handheld; a missing key
            // counts as 0.
            get { return PlayerPrefs.GetInt("SignedInWithDeviceID", 0) == 1 && SystemInfo.deviceType == DeviceType.Handheld; }
        }

        public void HideSpotArtForRestrictiveAspectRatios()
        {
            // Worked example: 1920x1080 gives 1.78 and keeps the art, while 1024x768 gives 1.33
            // and hides it.
            float aspectRatio = (float)Screen.width / Screen.height;

            float minAspectRatioForSpotViewing = 1.75f;

            if (aspectRatio < minAspectRatioForSpotViewing)
                SpotArtGroup.SetActive(false);
        }

        public void startCottageUpdateDownload()
        {
            downloadSizeReturn = Addressables.GetDownloadSizeAsync(currentAssetLabelReference);
            downloadSizeReturn.Completed += DownloadSizeAcquired;
        }

        void DownloadComplete(AsyncOperationHandle download)
        {
            // Called whatever the download's status, so Enter is enabled even when the download
            // fails.
            ReadyToContinue();
        }

        void DownloadSizeAcquired(AsyncOperationHandle<long> sizeCheck)
        {
            // A failed size check enables the button and reads no Result.
            if (sizeCheck.Status != AsyncOperationStatus.Succeeded)
            {
                ReadyToContinue();
                Addressables.Release(sizeCheck);
                return;
            }

            // With the default threshold, a 300-byte result enables Enter directly, while a 2 MB
            // result starts the download.
            if (sizeCheck.Result > DownloadThreshold)
            {
                CommenceAddressableDownload();
            }
            else
            {
                ReadyToContinue();
            }
            // The size handle is released on both branches, after its Result has been read.
            Addressables.Release(sizeCheck);
        }

        public void CommenceAddressableDownload()
        {
            // The second argument asks Addressables to release the download handle itself when it
            // completes.
            addressableBundleDownload = Addressables.DownloadDependenciesAsync(currentAssetLabelReference.RuntimeKey, true);
            addressableBundleDownload.Completed += DownloadComplete;
            downloadingBundle = true; //(Actual downloading instantiates after we check Manifest) so we protect against update loop trying to access garbage reference here.
        }

        private void Update()
        {
            if (downloadingBundle)
            {
                // PercentComplete runs from 0 to 1; a value of 0.427 is shown as "Loading: 42%"
                // because the cast truncates.
                loadingProgress.text = string.Format("Loading: {0}%", (int)(addressableBundleDownload.PercentComplete * 100));
            }
        }

        public void ReadyToContinue()
        {
            // Clearing the flag first stops Update from writing over the cleared progress text on
            // later frames.
            downloadingBundle = false;
            loadingProgress.text = "";
            EnterSceneButton.interactable = true;
            EnterSceneButtonText.text = (@"Enter");
        }

        public void onCottageClick()
        {
            LoadCottage();
        }

        public void LoadCottage()
        {
            // The saved value is read back by ViewLastExpansionSelected on the next Start.
            PlayerPrefs.SetString("LastEnteredExpansion", "cottage");
            LoaderSettings settings = new LoaderSettings();
            settings.loaderPreset = LoaderPreset.COTTAGE;
            settings.nextScenes = new string[] { "HomeExterior" };
            settings.sceneDependentLoad = SaveData.fixStatus.Cottage;
            LoaderManager.instance.Load(settings);
        }

        public void LoadGarden()
        {
            PlayerPrefs.SetString("LastEnteredExpansion", "garden");
            LoaderSettings settings = new LoaderSettings();
            settings.loaderPreset = LoaderPreset.COTTAGE;
            settings.nextScenes = new string[] { "SummerGarden" };
            settings.sceneDependentLoad = SaveData.fixStatus.Garden;
            LoaderManager.instance.Load(settings);
        }

        public void onGardenClick()
        {
            SwitchView(Expansion.Garden);
        }

        public void SwitchView(Expansion expansion)
        {
            // The event is raised without a null check, so a subscriber must be attached before
            // Start calls this.
            onSwitchExpansionView(expansion);
            SetupCallToAction(expansion);
        }

        private void SetupCallToAction(Expansion expansion)
        {
            // Clearing first leaves exactly one load target on the button, for the chosen
            // expansion.
            EnterSceneButton.onClick.RemoveAllListeners();

            if (expansion == Expansion.Cottage)
                EnterSceneButton.onClick.AddListener(LoadCottage);

            if (expansion == Expansion.Garden)
                EnterSceneButton.onClick.AddListener(LoadGarden);

            EnterSceneButton.gameObject.SetActive(false);
            BuyExpansionButton.gameObject.SetActive(false);

            // The cottage needs no purchase, so its Enter button is shown straight away and keeps
            // whatever interactable state the download flow set.
            if (expansion == Expansion.Cottage)
            {
                EnterSceneButton.gameObject.SetActive(true);
                return;
            }

            PlayFabIAPSync(expansion);

        }

        void PlayFabIAPSync(Expansion expansion)
        {
            // Either branch ends in SetupExpansionButton, which fetches the inventory again before
            // deciding; the sync path only adds a receipt sync first.
            if (IAP.IAP.Instance.IsExpansionPurchased(expansion))
            {
                SetupExpansionButton(expansion);
                return;
            }

            //Mark receipts for processing, and await get user inventory again.
            IAP.IAP.Instance.SyncPlayfabItemsWithReceipts((Expansion result) =>
            {
                SetupExpansionButton(expansion);
                return;
            });            
        }

        private void SetupExpansionButton(Expansion expansion)
        {
            PlayfabUtils.GetUserInventory(new GetUserInventoryRequest(), results =>
            {
                // The fetched inventory is stored in SaveData.userInventory before the purchase is
                // checked again.
                SaveData.userInventory = results.Inventory;
                if (IAP.IAP.Instance.IsExpansionPurchased(expansion))
                {
                    // Enter is shown but disabled until the size check or download for this
                    // expansion's label ends in ReadyToContinue.
                    EnterSceneButtonText.text = "Loading...";
                    EnterSceneButton.interactable = false;
                    EnterSceneButton.gameObject.SetActive(true);
                    if (expansion == Expansion.Garden)
                    {
                        currentAssetLabelReference = gardenAssetLabelReference;
                    }
                    startCottageUpdateDownload();
                }
                else
                {
                    // Listeners are replaced so that repeated setups don't stack several purchase
                    // flows on one click.
                    BuyExpansionButton.onClick.RemoveAllListeners();
                    BuyExpansionButton.onClick.AddListener(() => IAP.IAP.Instance.BeginPurchaseFlow(expansion) );
                    BuyExpansionButton.gameObject.SetActive(true);
                }
            }, null, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
        }

        public void SignUp()
        {
            SignUpPanel.SetActive(true);
        }
    }
}
