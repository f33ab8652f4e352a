// Stand-in for Unity Ads: no ad is shown; once initialized every placement is ready, and Show reports
// ShowResult.Finished to the caller on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static string sGameId;
        static AdvertisementRunner sRunner;

        public static void Initialize(string gameId)
        {
            sGameId = gameId;
            Debug.Log("Advertisement.Initialize " + gameId);
        }

        public static bool IsReady() { return sGameId != null; }

        public static bool IsReady(string placementId) { return sGameId != null; }

        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement.Show " + (placementId ?? "(default placement)"));
            if (showOptions == null || showOptions.resultCallback == null) return;
            // The world may have been reset since the last show (Unity's == null for a destroyed object).
            if (sRunner == null)
            {
                var go = new GameObject("UnityAds");
                Object.DontDestroyOnLoad(go);
                sRunner = go.AddComponent<AdvertisementRunner>();
            }
            sRunner.mPending.Add(new KeyValuePair<int, Action<ShowResult>>(Time.frameCount, showOptions.resultCallback));
        }
    }

    // Hands each result back on the frame after its Show.
    public class AdvertisementRunner : MonoBehaviour
    {
        internal readonly List<KeyValuePair<int, Action<ShowResult>>> mPending = new List<KeyValuePair<int, Action<ShowResult>>>();

        void Update()
        {
            var due = mPending.FindAll(p => p.Key < Time.frameCount);
            mPending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var pending in due) pending.Value(ShowResult.Finished);
        }
    }
}
