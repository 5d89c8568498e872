// Stand-in for UnityEngine.Analytics' AnalyticsEvent (nothing is sent: each event is recorded
// in a list that tests read) and the UnityEngine.Assertions.Must namespace.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        /// <summary>Every event fired, in order, with its parameters.</summary>
        public static readonly List<(string name, Dictionary<string, object> data)> sent = new List<(string, Dictionary<string, object>)>();

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null) => Record(customEventName, eventData);
        public static AnalyticsResult GameOver(string name = null, IDictionary<string, object> eventData = null) => Record("game_over", eventData, ("level_name", name));
        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) => Record("tutorial_start", eventData, ("tutorial_id", tutorialId));
        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Record("tutorial_step", eventData, ("step_index", stepIndex), ("tutorial_id", tutorialId));
        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) => Record("tutorial_complete", eventData, ("tutorial_id", tutorialId));

        static AnalyticsResult Record(string name, IDictionary<string, object> eventData, params (string key, object value)[] standard)
        {
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            foreach (var (key, value) in standard) if (value != null) data[key] = value;
            lock (sent) sent.Add((name, data));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Assertions.Must
{
    // A namespace needs a type to exist in a compiled assembly.
    public static class MustExtensions { }
}
