// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad service; it is ready and reports the
// result it is set to (a test may set Ready and NextResult), on a later frame.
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
        public static bool Ready = true;
        public static ShowResult NextResult = ShowResult.Finished;

        static Advertisement()
        {
            EngineHost.Resetting += () =>
            {
                Ready = true;
                NextResult = ShowResult.Finished;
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
