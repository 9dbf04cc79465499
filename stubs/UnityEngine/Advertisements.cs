// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad service; it is never ready and shows
// nothing, unless a test's own call sets Ready and NextResult; then it reports that result on a
// later frame.
using System;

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
        public static bool Ready;
        public static ShowResult NextResult = ShowResult.Failed;

        static Advertisement()
        {
            EngineHost.Resetting += () =>
            {
                Ready = false;
                NextResult = ShowResult.Failed;
            };
        }

        public static bool IsReady(string placementId)
        {
            return Ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = Ready ? NextResult : ShowResult.Failed;
            if (options != null && options.resultCallback != null)
            {
                Action<ShowResult> callback = options.resultCallback;
                EngineHost.Later(() => callback(result));
            }
        }
    }
}
