// Stand-ins for the analytics services (UnityEngine.Analytics and GameAnalyticsSDK) and the ad
// service (UnityEngine.Advertisements). The analytics ones keep the events they are given in a
// list and log a line each. No ad is ever ready and none is showing, unless a test's own call to
// Advertisement.SetReadyForTest makes one ready; Show then finishes it and calls back Finished.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> SentEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            SentEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Debug.Log("analytics: " + customEventName);
        }
    }
}

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }

    public static class GameAnalytics
    {
        public static readonly List<string> SentEvents = new List<string>();

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            SentEvents.Add(eventName);
            UnityEngine.Debug.Log("gameanalytics: " + eventName);
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            SentEvents.Add(severity + ":" + message);
            UnityEngine.Debug.Log("gameanalytics: " + severity + " " + message);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool ready;

        public static bool isShowing
        {
            get { return false; }
        }

        /// <summary>Only a test calls this; the ad service stand-in has no ads of its own.</summary>
        public static void SetReadyForTest(bool isReady)
        {
            ready = isReady;
        }

        public static bool IsReady()
        {
            return ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (!ready)
            {
                options?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            ready = false;
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
