/*
 * Shows the title news as a list and one opened item at a time, switching between the list and the
 * view panel. Each enable returns to the list, refreshes the read-news ids, fetches the news to
 * rebuild the list, and fetches e-card reward notices, claiming each one and storing the returned
 * coin balance.
 */
using System.Collections.Generic;
using Cottage.Data;
using PlayFab.ClientModels;
using UnityEngine;

namespace Cottage.UI
{
    /// <summary>
    /// Lists the title news and shows one item at a time. Opening it also fetches the read-news
    /// ids and claims the e-card rewards waiting for the player.
    /// </summary>
    public class NotificationCenterModal : MonoBehaviour
    {
        [SerializeField]
        GameObject newsList;
        [SerializeField]
        Transform newsListContent;
        [SerializeField]
        NewsListItem newsListItemPrefab;
        [SerializeField]
        NewsView newsView;

        private void OnEnable()
        {
            // Starts on the list even if the modal was closed while an item was open.
            ReturnFromViewNews();
            NotificationCenterDataManager.GetRemoteReadNews();
            PlayfabUtils.GetTitleNews(result => ShowNews(result.News));
            EcardRewardsFetcher.GetRewardsNotifications(ClaimRewards);
        }

        void ShowNews(List<TitleNewsItem> news)
        {
            // Clears the earlier rows so that a repeated enable does not duplicate the list.
            newsListContent.DestroyAllChildren();
            foreach (TitleNewsItem item in news)
            {
                Instantiate(newsListItemPrefab, newsListContent).Setup(item, this);
            }
        }

        public void ViewNews(TitleNewsItem newsItem)
        {
            newsList.SetActive(false);
            newsView.gameObject.SetActive(true);
            newsView.Setup(newsItem);
            // An item is marked read when it is opened, not when it is listed.
            NotificationCenterDataManager.AddIdToReadNews(newsItem.NewsId);
        }

        public void ReturnFromViewNews()
        {
            newsView.gameObject.SetActive(false);
            newsList.SetActive(true);
        }

        void ClaimRewards(ExecuteCloudScriptResult result)
        {
            RewardNotices notices = JsonUtility.FromJson<RewardNotices>(result.FunctionResult.ToString());
            foreach (RewardNotice notice in notices.notifications)
            {
                // Each notice is claimed with its own call, and every answer overwrites the
                // balance, so the last reply to arrive sets it.
                EcardRewardsFetcher.ClaimReward(notice.rewardUuid, claimed =>
                {
                    RewardClaimed reward = JsonUtility.FromJson<RewardClaimed>(claimed.FunctionResult.ToString());
                    SaveData.fentetiaCoins = reward.currentVC;
                });
            }
        }

        [System.Serializable]
        class RewardNotices
        {
            public List<RewardNotice> notifications = new List<RewardNotice>();
        }

        [System.Serializable]
        class RewardNotice
        {
            public string rewardUuid;
        }

        struct RewardClaimed
        {
            /// <summary>
            /// The field name must match the key in the claim answer.
            /// </summary>
            public int currentVC;
        }
    }
}
