/*
 * Fills one row of the news list from a title news item and opens that item in the notification
 * center when the row's button is pressed.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cottage.UI
{
    public class NewsListItem : MonoBehaviour
    {
        TitleNewsItem newsItem; 
        NotificationCenterModal notificationCenter;

        [SerializeField]
        TMP_Text title;
        [SerializeField]
        TMP_Text shortDescription;
        [SerializeField]
        Button viewButton; 

        NewsData parsedData; 

        public void Setup(TitleNewsItem newsItem, NotificationCenterModal notificationCenter)
        {
            this.newsItem = newsItem;
            this.notificationCenter = notificationCenter; 

            // The body is JSON for NewsData; the short description comes from it, while the title
            // is read straight from the news item.
            parsedData = JsonUtility.FromJson<NewsData>(newsItem.Body);

            Refresh();
        }

        private void Refresh()
        {
            title.SetText(newsItem.Title);
            shortDescription.SetText(parsedData.shortdescription);
            // Clearing first means that a row set up again keeps a single click handler.
            viewButton.onClick.RemoveAllListeners();
            viewButton.onClick.AddListener(() =>
            {
                notificationCenter.ViewNews(newsItem); 
            }); 
        }
    }
}
