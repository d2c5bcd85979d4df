/*
 * Turns each ITrackService call into one Facebook app event named after the step, passing the
 * call's arguments as event parameters; an instance can become GameAnalytics.TrackService through
 * InitTrackToFB.
 */
using System.Collections.Generic;
using Facebook.Unity;
using SelbeRix.Analytics;

namespace SelbeRix.Facebook
{
    /// <summary>
    /// Sends each tracked step as a Facebook app event.
    /// </summary>
    public class TrackToFB : ITrackService
    {
        public void LogFbConnectBegin(string tag)
        {
            FB.LogAppEvent("FbConnectBegin", null, new Dictionary<string, object>() { { "tag", tag } });
        }

        public void LogFbConnectResult(int result, string userId)
        {
            // The tests expect result 1 with the account id after a sign-in, and 0 with an empty
            // id after a cancel.
            FB.LogAppEvent("FbConnectResult", null, new Dictionary<string, object>() { { "result", result }, { "user_id", userId } });
        }

        public void LogFbDisconnect()
        {
            FB.LogAppEvent("FbDisconnect");
        }
    }
}
