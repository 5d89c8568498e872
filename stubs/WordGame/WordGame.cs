// Stand-in for the word-game asset's classes that the game calls (BizzyBeeGames.WordGame):
// GameManager and UIScreenController keep what was started and shown, for the game and tests.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace BizzyBeeGames.WordGame
{
    public class Tween
    {
        public enum TweenStyle { EaseIn, EaseOut }
    }

    public static class Utilities
    {
        public static string ConvertToJsonString(Dictionary<string, object> data) => JsonConvert.SerializeObject(data);
    }

    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance { get; private set; }

        public DateTime NextDailyPuzzleAt;
        public Dictionary<string, bool> CompletedLevels = new Dictionary<string, bool>();
        public string ActiveCategory;
        public int ActiveLevelIndex = -1;

        void Awake() { Instance = this; }

        public void StartLevel(string categoryName, int levelIndex)
        {
            ActiveCategory = categoryName;
            ActiveLevelIndex = levelIndex;
        }

        /// <summary>The "next level" step after the complete screen: starts the following level.</summary>
        public void OnCompleteScreenShown() => StartLevel(ActiveCategory, ActiveLevelIndex + 1);
    }

    public class UIScreenController : MonoBehaviour
    {
        public static UIScreenController Instance { get; private set; }

        public string CurrentScreenId;
        public object CurrentScreenData;

        void Awake() { Instance = this; }

        public void Show(string id, bool back = false, bool immediate = false, bool overlay = false,
            Tween.TweenStyle style = Tween.TweenStyle.EaseOut, Action onTweenFinished = null, object data = null)
        {
            CurrentScreenId = id;
            CurrentScreenData = data;
            onTweenFinished?.Invoke();
        }

        public void ShowDefault(string id) => Show(id);
    }
}
