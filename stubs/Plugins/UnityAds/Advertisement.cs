// A plain stand-in for Unity Ads: nothing is shown. The caller of the stand-in sets whether an ad is ready and how a
// video ends (Finished unless set otherwise); the ads shown are counted.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool ready = true;
        public static ShowResult result = ShowResult.Finished;
        public static int shown;

        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId) => isInitialized = true;
        public static bool IsReady() => isInitialized && ready;
        public static void Show() => shown++;

        public static void Show(string placementId, ShowOptions options)
        {
            shown++;
            options?.resultCallback?.Invoke(result);
        }
    }
}
