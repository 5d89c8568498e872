/*
 * Shows one news item in full, reading its title and description from the JSON body, and returns
 * to the list through the parent NotificationCenterModal.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cottage.UI
{
    public class NewsView : MonoBehaviour
    {
        [SerializeField]
        Button backButton;
        [SerializeField]
        TMP_Text title;
        [SerializeField]
        TMP_Text description;
        [SerializeField]
        TMP_Text descriptionSpotArt;
        [SerializeField]
        Image spotArt;

        NewsData parsedData; 

        private void Start()
        {
            Initialize(); 
        }

        void Initialize()
        {
            backButton.onClick.AddListener(() => { OnBackClicked(); });
        }

        public void OnBackClicked() 
        {
            // Only works while this view sits under a NotificationCenterModal in the hierarchy.
            GetComponentInParent<NotificationCenterModal>().ReturnFromViewNews(); 
        }

        public void Setup(TitleNewsItem newsItem)
        {
            parsedData = JsonUtility.FromJson<NewsData>(newsItem.Body);
            Refresh();
        }

        private void Refresh()
        {
            title.SetText(parsedData.title);
            description.SetText(parsedData.description);
            // The same description goes to both text fields; the spot art image is not set here.
            descriptionSpotArt.SetText(parsedData.description); 
        }
    }
}
