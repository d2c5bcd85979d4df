/*
 * Checks FacebookUtils by what reaches FB: each test reads either the raw answers its callbacks
 * get, gathered in answers, or the console lines that FB and TrackToFB print, captured by Output.
 * Because xUnit builds a new instance for each test, the constructor sets FB_USER_ID to 1001 and
 * calls FacebookUtils.Init before every test, so a login succeeds unless a test clears the
 * variable. Tests run one at a time since the environment variable and Console.Out are
 * process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using SelbeRix.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelbeRix.Facebook.Tests
{
    // The SDK stand-in and FacebookUtils keep static state, so every test starts the game afresh.
    public class FacebookUtilsTests
    {
        /// <summary>
        /// Holds the RawResult of each callback that Keep receives, in call order; tests read it by
        /// index, so a callback that does not run shifts every later index.
        /// </summary>
        private readonly List<string> answers = new List<string>();

        public FacebookUtilsTests()
        {
            Environment.SetEnvironmentVariable("FB_USER_ID", "1001");
            FacebookUtils.Init();
        }

        private void Keep(IResult result)
        {
            answers.Add(result.RawResult);
        }

        /// <summary>
        /// Swaps Console.Out for a StringWriter while action runs and returns what was written; the
        /// finally restores the old writer even if action throws, so later output is not lost.
        /// </summary>
        private static string Output(Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void InitRunsCallbackAndActivatesAppOnResumeOnly()
        {
            bool called = false;
            // A callback passed to Init must both run and be followed by an ActivateApp event.
            Assert.Contains("[FB event] ActivateApp", Output(() => FacebookUtils.Init(() => called = true)));
            Assert.True(called);
            Assert.DoesNotContain("ActivateApp", Output(() => AppHelper.OnApplicationPause(true)));
            Assert.Contains("[FB event] ActivateApp", Output(() => AppHelper.OnApplicationPause(false)));

            // Once FB reports itself uninitialized, a resume must no longer activate the app.
            FB.IsInitialized = false;
            Assert.DoesNotContain("ActivateApp", Output(() => AppHelper.OnApplicationPause(false)));
        }

        [Fact]
        public void LogInSignsInClearsBusyFlagAndTracksResult()
        {
            bool busyInCallback = true;
            // IsBusying is read inside the callback, so the test proves the busy flag is cleared
            // before the callback runs, not only afterwards.
            string output = Output(() => FacebookUtils.LogIn(result => { busyInCallback = FacebookUtils.IsBusying(); Keep(result); }, "menu"));

            // FB echoes the permissions it is given, so this pins both the set and its order.
            Assert.Contains("\"granted_permissions\":[\"public_profile\",\"email\",\"user_friends\"]", answers[0]);
            Assert.False(busyInCallback);
            Assert.True(FacebookUtils.IsLoggedIn());
            Assert.Equal("1001", FacebookUtils.GetUserId());
            Assert.Equal("", AppService.LastCloseTag);
            Assert.Contains("[FB event] FbConnectBegin tag=menu", output);
            Assert.Contains("[FB event] FbConnectResult result=1 user_id=1001", output);
        }

        [Fact]
        public void LogInCancelledTracksFailure()
        {
            // An empty FB_USER_ID makes FB answer the login with a cancel.
            Environment.SetEnvironmentVariable("FB_USER_ID", "");
            string output = Output(() => FacebookUtils.LogIn(null));

            Assert.False(FacebookUtils.IsLoggedIn());
            Assert.Null(FacebookUtils.GetUserId());
            // A cancel tracks result 0 and a null user id, which Format prints as nothing, so the
            // line ends right after user_id=.
            Assert.Contains("[FB event] FbConnectResult result=0 user_id=" + Environment.NewLine, output);
        }

        [Fact]
        public void LogInBeforeInitInitializesFirst()
        {
            // With FB marked uninitialized, LogIn must initialize it again and still complete the
            // login.
            FB.IsInitialized = false;
            FacebookUtils.LogIn(Keep);

            Assert.True(FB.IsInitialized);
            Assert.Contains("\"user_id\":\"1001\",\"granted_permissions\":[\"public_profile\",\"email\",\"user_friends\"]", answers[0]);
        }

        [Fact]
        public void LogInWithoutAutoTrackSendsNoConnectEvent()
        {
            // Init with false as its second argument must leave login without FbConnect events.
            FacebookUtils.Init(null, false);
            Assert.DoesNotContain("FbConnect", Output(() => FacebookUtils.LogIn(null)));
        }

        [Fact]
        public void LogOutTracksAndCallsBackOnceLoggedOut()
        {
            // Logs in first so that LogOut has a session to end.
            FacebookUtils.LogIn(null);
            bool called = false;
            string output = Output(() => FacebookUtils.LogOut(() => called = true));

            Assert.Contains("[FB event] FbDisconnect", output);
            Assert.True(called);
            Assert.False(FacebookUtils.IsLoggedIn());
        }

        [Fact]
        public void GetFriendsListAsksForInvitableFriendsOnlyWhenAsked()
        {
            FacebookUtils.LogIn(null);
            string withInvitable = Output(() => FacebookUtils.GetFriendsList(true, Keep));
            string withoutInvitable = Output(() => FacebookUtils.GetFriendsList(false, Keep));

            // The graph query is checked in the printed output, not in the answer; with invitable
            // friends asked, a second edge follows the friends edge with the same limit.
            Assert.Contains(",friends.limit(5000).fields(first_name,middle_name,last_name,name,id,picture.width(100).height(100)),invitable_friends.limit(5000).fields(", withInvitable);
            Assert.DoesNotContain("invitable_friends", withoutInvitable);
            // answers[0] comes from the call with invitable friends and answers[1] from the one
            // without.
            Assert.Contains("\"friends\":{\"data\":[]},\"invitable_friends\":{\"data\":[]}", answers[0]);
            Assert.DoesNotContain("invitable_friends", answers[1]);
        }

        [Fact]
        public void InviteFriendsGoesToTheIdsOrToNonUsers()
        {
            FacebookUtils.InviteFriends("Join", "Play with me", new[] { "7", "8" }, Keep);
            FacebookUtils.InviteFriends("Join", "Play with me", null, Keep);

            // Given ids, the invite goes to them with no filter and no action type; given null, it
            // goes to the app_non_users filter instead.
            Assert.Contains("\"message\":\"Play with me\",\"title\":\"Join\",\"to\":[\"7\",\"8\"],\"filters\":null,\"action_type\":null", answers[0]);
            Assert.Contains("\"to\":null,\"filters\":[\"app_non_users\"]", answers[1]);
            Assert.False(FacebookUtils.IsBusying());
        }

        [Fact]
        public void AskForAndSendObjectGoToTheIdsOrToAppUsers()
        {
            FacebookUtils.AskForObject("Lives", "Ask", new[] { "7" }, "life", Keep);
            FacebookUtils.AskForObject("Lives", "Ask", null, "life", Keep);
            FacebookUtils.SendObject("Lives", "Send", new[] { "7" }, "life", Keep);
            FacebookUtils.SendObject("Lives", "Send", null, "life", Keep);

            // Even indexes passed an id and odd ones null, which must fall back to the app_users
            // filter; the first two are ASKFOR and the last two SEND, all for object life.
            for (int i = 0; i < 4; i++)
            {
                Assert.Contains(i % 2 == 0 ? "\"to\":[\"7\"],\"filters\":null" : "\"to\":null,\"filters\":[\"app_users\"]", answers[i]);
                Assert.Contains("\"action_type\":\"" + (i < 2 ? "ASKFOR" : "SEND") + "\",\"object_id\":\"life\"", answers[i]);
            }
        }

        [Fact]
        public void AppRequestsAreListedAndDeleted()
        {
            FacebookUtils.LogIn(null);
            FacebookUtils.SendObject("Lives", "Send", new[] { "7" }, "life", Keep);
            FacebookUtils.SendObject("Lives", "Send", new[] { "7" }, "life", Keep);
            FacebookUtils.SendObject("Lives", "Send", new[] { "7" }, "life", Keep);
            // Each answer begins with {"id":"N", so splitting on quotes puts the id at index 3:
            // {"id":"4",... splits into {, id, :, 4 and so on.
            string[] ids = { answers[0].Split('"')[3], answers[1].Split('"')[3], answers[2].Split('"')[3] };

            FacebookUtils.GetAppRequests(Keep);
            FacebookUtils.DeleteAppRequest(ids[0], Keep);
            // An empty list must still call back, answering an empty object.
            FacebookUtils.DeleteAppRequests(new List<string>(), Keep);
            FacebookUtils.DeleteAppRequests(new List<string>() { ids[1], ids[2] }, Keep);
            FacebookUtils.GetAppRequests(Keep);

            // answers 0 to 2 are the sends, 3 the first listing, 4 the single delete, 5 the empty
            // delete, 6 the pair and 7 the second listing.
            Assert.Contains("{\"id\":\"" + ids[0] + "\"", answers[3]);
            Assert.Equal("{\"" + ids[0] + "\":true}", answers[4]);
            Assert.Equal("{}", answers[5]);
            Assert.Equal("{\"" + ids[1] + "\":true,\"" + ids[2] + "\":true}", answers[6]);
            // The deleted first request must be gone from the second listing.
            Assert.DoesNotContain("{\"id\":\"" + ids[0] + "\"", answers[7]);
        }

        [Fact]
        public void ShareLinkSharesWhatItGetsAndClearsBusyFlag()
        {
            FacebookUtils.ShareLink("https://example.com/game", "https://example.com/icon.png", "My game", "Come and play", Keep);
            FacebookUtils.ShareLink("https://example.com/game", null, "My game", "Come and play", Keep);

            // The photo URL shows up as picture only when one is given.
            Assert.Contains("\"link\":\"https://example.com/game\",\"title\":\"My game\",\"description\":\"Come and play\",\"picture\":\"https://example.com/icon.png\"}", answers[0]);
            Assert.DoesNotContain("picture", answers[1]);
            // After both shares no busy flag and no close tag may be left over.
            Assert.False(FacebookUtils.IsBusying());
            Assert.Equal("", AppService.LastCloseTag);
        }

        [Fact]
        public void LevelEndAndPurchaseAreLogged()
        {
            string output = Output(() =>
            {
                FacebookUtils.LogLevelEnd("3");
                FacebookUtils.LogPurchase(1.5f, "USD", "2", "3");
            });

            Assert.Contains("[FB event] fb_mobile_level_achieved fb_level=3", output);
            // The third argument 2 must come out as fb_num_items and the fourth 3 as fb_level,
            // with fb_level printed first.
            Assert.Contains("[FB event] fb_mobile_purchase 1.5 USD fb_level=3 fb_num_items=2", output);
        }
    }
}
