// Stand-in for Unity's web requests (WWW, WWWForm: real HTTP through HttpClient), Social with its sign-in
// interfaces, Unity Ads (filled when ADS_FILL is "unity") and Unity Analytics (each event written out).
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    // The request is done when the WWW is made, so a coroutine that yields it goes on at once.
    public class WWW
    {
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string text = "", error;

        public WWW(string url, WWWForm form = null)
        {
            try
            {
                var response = form == null ? client.GetAsync(url).Result : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>
        /// The placement argument is ignored: readiness depends only on ADS_FILL being "unity",
        /// whereas Unity Ads reports readiness for each placement.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return Environment.GetEnvironmentVariable("ADS_FILL") == "unity";
        }

        /// <summary>
        /// This stub reports Finished at once, before Show returns. Unity Ads calls the result
        /// callback only after the ad has been shown.
        /// </summary>
        public static void Show(string placementId, ShowOptions options = null)
        {
            Engine.Write("ad", "unity " + placementId);
            if (options != null) options.resultCallback(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            Engine.Write("analytics", customEventName);
        }
    }
}
