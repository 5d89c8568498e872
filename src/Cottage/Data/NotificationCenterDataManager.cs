/*
 * Keeps the set of news ids the player has read, as a ReadNewsData object held in a static field
 * and mirrored to PlayFab user data under one key. GetRemoteReadNews loads it asynchronously, and
 * AddIdToReadNews adds an id and then writes the whole object back, so each write replaces the
 * stored value with the local one.
 */
namespace Cottage.Data
{
    using System.Collections.Generic;
    using UnityEngine;

    public static class NotificationCenterDataManager
    {
        public const string PLAYFAB_READNEWS_KEY = "Read News";
        /// <summary>
        /// Shared by all callers; it holds whatever was last loaded or built locally, and the JSON
        /// written back is built from this object alone.
        /// </summary>
        public static ReadNewsData readNews; 
        
        public static void AddIdToReadNews(string id)
        {
            // readNews starts null until GetRemoteReadNews has answered, and a loaded object may
            // miss its list; either way a new empty list is started.
            if(readNews?.newsIDs == null)
            {
                InstantiateReadNews(); 
            }
            // Contains keeps the list free of duplicates, so marking the same news twice stores
            // its id once.
            if (!readNews.newsIDs.Contains(id))
            {
                readNews.newsIDs.Add(id); 
            }
            UpdateRemoteReadNews();
        }
        
        public static void GetRemoteReadNews()
        {
            PlayfabUtils.GetUserData(new PlayFab.ClientModels.GetUserDataRequest
            {
                Keys = new List<string>{ PLAYFAB_READNEWS_KEY }
            },
            result => {
                OnGetReadNewsSuccess(result);
            });
        }
        
        private static void OnGetReadNewsSuccess(PlayFab.ClientModels.GetUserDataResult result)
        {
            // A player with no saved entry gets a fresh empty list instead of keeping a null
            // field.
            if (result.Data.ContainsKey(PLAYFAB_READNEWS_KEY)) {
                readNews = JsonUtility.FromJson<ReadNewsData>(result.Data[PLAYFAB_READNEWS_KEY].Value);
                return; 
            }
            InstantiateReadNews();
        }

        private static void InstantiateReadNews()
        {
            readNews = new ReadNewsData()
            {
                newsIDs = new List<string>()
            };
        }

        public static void UpdateRemoteReadNews()
        {
            //Out with the old in with the new
            string readNewsJSON = JsonUtility.ToJson(readNews);

            PlayfabUtils.UpdateUserData(new PlayFab.ClientModels.UpdateUserDataRequest
            {
                Data = new Dictionary<string, string>()
            {
                { PLAYFAB_READNEWS_KEY, readNewsJSON }
            }
            });
        }
    }
}
