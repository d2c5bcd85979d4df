/*
 * Runs FacebookUtils through one session in the order a game would: init, a pause and resume,
 * login, a friends query, a sent object, the request list, a share and a level event, then logout.
 */
using SelbeRix.App;
using SelbeRix.Facebook;
using SelbeRix.Utils;

namespace Example
{
    /// <summary>
    /// Plays the game's part. FacebookUtils and the Facebook stand-in print each step and answer.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            FacebookUtils.Init(() => System.Console.WriteLine("Game: Facebook is ready."));

            AppHelper.OnApplicationPause(true);
            AppHelper.OnApplicationPause(false);

            FacebookUtils.LogIn(null, "example");
            FacebookUtils.GetFriendsList(true, null);
            FacebookUtils.SendObject("Lives", "Here is a life", null, "life");
            FacebookUtils.GetAppRequests(null);
            FacebookUtils.ShareLink("https://example.com/game", null, "My game", "Come and play");
            FacebookUtils.LogLevelEnd("1");

            bool loggedOut = false;
            FacebookUtils.LogOut(() => loggedOut = true);
            // Plays the frame loop by stepping each started routine once per pass; it ends only
            // when LogOut's callback sets loggedOut, so a callback that never runs never ends it.
            while (!loggedOut)
            {
                CoroutineStarter.Update();
            }
        }
    }
}
