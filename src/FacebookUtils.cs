/*
 * Wraps the Facebook Unity SDK in static helpers for setup, login and logout, Graph queries, app
 * requests, link sharing and app event logging. Init stores the auto-track choice, starts the SDK
 * and registers OnSystem so the app is reactivated on resume. The dialog calls (login, invites,
 * ask/send and share) set a shared busy flag and AppService.LastCloseTag before calling the SDK,
 * and clear both in their result callback, so IsBusying reports whether a dialog is pending. Each
 * call logs its entry and raw result under the "fb" tag and then passes the SDK result to an
 * optional caller callback. Login and logout also report to the analytics tracking service unless
 * auto tracking was turned off.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SelbeRix.Analytics;
using SelbeRix.App;
using SelbeRix.Common;
using SelbeRix.Utils;

namespace SelbeRix.Facebook
{
    public class FacebookUtils
    {
        /// <summary>
        /// When false, FacebookTracker yields null, so the null-conditional tracker calls in LogIn
        /// and LogOutEnumerator do nothing. It starts true and only Init changes it.
        /// </summary>
        private static bool mAutoTrack = true;

        public static void Init(System.Action callback = null, bool autoTrack = true)
        {
            mAutoTrack = autoTrack;

            // Runs when SDK initialization completes. It activates the app, then runs the caller's
            // callback, and only after that hands a TrackToFB instance to GameAnalytics.
            InitDelegate initDelegate = delegate ()
            {
                Debugger.Log(logTag, "initDelegate");
                FB.ActivateApp();

                if (callback != null)
                {
                    callback();
                }

                GameAnalytics.InitTrackToFB(new TrackToFB());
            };

            // Only logs whether Unity is shown; it does not pause or resume anything.
            HideUnityDelegate hideUnityDelegate = delegate (bool isUnityShown)
            {
                Debugger.Log(logTag, "hideUnityDelegate isUnityShown: " + isUnityShown);
            };

            FB.Init(initDelegate, hideUnityDelegate);

            // OnSystem is registered right after FB.Init is requested, so it can be called before
            // initialization finishes, which is why OnSystem checks FB.IsInitialized.
            AppHelper.AddOnSystem(OnSystem);
        }

        internal const string logTag = "fb";

        /// <summary>
        /// Returns GameAnalytics.TrackService while auto tracking is on, and null otherwise.
        /// </summary>
        private static ITrackService FacebookTracker
        {
            get
            {
                if (!mAutoTrack) return null;
                return GameAnalytics.TrackService;
            }
        }

        /// <summary>
        /// Reactivates the app only when pauseStatus is false and the SDK is already initialized,
        /// so a call that arrives before init completes is ignored.
        /// </summary>
        private static void OnSystem(bool pauseStatus)
        {
            if (!pauseStatus && FB.IsInitialized)
            {
                FB.ActivateApp();
            }
        }

        /// <summary>
        /// Returns null unless the user is logged in and the current access token exists with a
        /// non-empty UserId.
        /// </summary>
        public static string GetUserId()
        {
            string userId = null;
            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
            {
                userId = AccessToken.CurrentAccessToken.UserId;
            }
            return userId;
        }

        public static bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Opens the login dialog with the public_profile, email and user_friends read permissions.
        /// The tag argument is passed only to the analytics begin event.
        /// </summary>
        public static void LogIn(FacebookDelegate<ILoginResult> callback, string tag = "")
        {
            Debugger.Log(logTag, "LogIn E.");
            FacebookTracker?.LogFbConnectBegin(tag);

            var loginCallback = new FacebookDelegate<ILoginResult>((ILoginResult loginResult) =>
            {
                Debugger.Log(logTag, "LogIn X: " + loginResult.RawResult);

                // The busy state is cleared before the caller's callback runs, so the callback
                // already sees IsBusying as false and can open another dialog.
                ClearBusyingTags();

                if (callback != null)
                {
                    callback(loginResult);
                }

                // The analytics result is taken from FB.IsLoggedIn after the caller's callback has
                // run, not from loginResult: 1 with the user id when logged in, else 0 with an
                // empty id.
                if (FB.IsLoggedIn)
                {
                    FacebookTracker?.LogFbConnectResult(1, GetUserId());
                }
                else
                {
                    FacebookTracker?.LogFbConnectResult(0, "");
                }
            });

            // Busy is set before either SDK path starts, and only loginCallback clears it.
            SetBusyingTag();

            if (FB.IsInitialized)
            {
                var perms = new List<string>();
                perms.Add("public_profile");
                perms.Add("email");
                perms.Add("user_friends");

                FB.LogInWithReadPermissions(perms, loginCallback);
            }
            else
            {
                // If the SDK is not initialized yet, login waits for initialization. This path
                // passes no hide handler and does not call ActivateApp, register OnSystem or hook
                // up TrackToFB the way Init does.
                FB.Init(delegate ()
                {
                    var perms = new List<string>();
                    perms.Add("public_profile");
                    perms.Add("email");
                    perms.Add("user_friends");

                    FB.LogInWithReadPermissions(perms, loginCallback);

                }, null, null);
            }
        }

        public static void LogOut(System.Action callback = null)
        {
            CoroutineStarter.StartCoroutine(LogOutEnumerator(callback));
        }

        /// <summary>
        /// Reports the disconnect to analytics before logging out, then yields one frame at a time
        /// until FB.IsLoggedIn turns false. The callback therefore runs only after the SDK reports
        /// the user as logged out.
        /// </summary>
        private static IEnumerator LogOutEnumerator(System.Action callback)
        {
            Debugger.Log(logTag, "LogOut E.");

            FacebookTracker?.LogFbDisconnect();
            FB.LogOut();

            while (FB.IsLoggedIn)
            {
                yield return null;
            }

            Debugger.Log(logTag, "LogOut X.");

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Makes one Graph GET for the user's name fields, id and a 100x100 picture, plus up to
        /// 5000 friends with the same fields. With includeInvitable, an invitable_friends field
        /// with the same limit and fields is added to the same query.
        /// </summary>
        public static void GetFriendsList(bool includeInvitable, FacebookDelegate<IGraphResult> callback)
        {
            string apiPath = "me?fields=first_name,middle_name,last_name,name,id,picture.width(100).height(100),friends.limit(5000).fields(first_name,middle_name,last_name,name,id,picture.width(100).height(100))";

            if (includeInvitable)
            {
                apiPath += ",invitable_friends.limit(5000).fields(first_name,middle_name,last_name,name,id,picture.width(100).height(100))";
            }

            Debugger.Log(logTag, "GetFriendsList E: " + apiPath);

            var graphCallback = new FacebookDelegate<IGraphResult>((IGraphResult graphResult) =>
            {
                Debugger.Log(logTag, "GetFriendsList X: " + graphResult.RawResult);

                if (callback != null)
                {
                    callback(graphResult);
                }
            });

            FB.API(apiPath, HttpMethod.GET, graphCallback);
        }

        /// <summary>
        /// With userIds, the request goes to a copy of those ids and no filter is used. With null,
        /// no recipients are given and the "app_non_users" filter is used instead. An empty array
        /// gives an empty recipient list, not the filter.
        /// </summary>
        public static void InviteFriends(string title, string message, string[] userIds, FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debugger.Log(logTag, "InviteFriends E: " + (userIds == null ? "all invitalbe users" : "users length:" + userIds.Length));

            List<string> toUsers = null;

            List<object> filters = null;

            if (userIds != null)
            {
                toUsers = new List<string>(userIds);
            }
            else
            {
                filters = new List<object>() { "app_non_users" };
            }

            var appRequestCallback = new FacebookDelegate<IAppRequestResult>((IAppRequestResult appRequestResult) =>
            {
                Debugger.Log(logTag, "InviteFriends X: " + appRequestResult.RawResult);

                ClearBusyingTags();

                if (callback != null)
                {
                    callback(appRequestResult);
                }
            });

            SetBusyingTag();

            // The remaining arguments pass no exclude list, a max recipients of 0 and empty data.
            FB.AppRequest(message, toUsers, filters, null, 0, "", title, appRequestCallback);
        }

        /// <summary>
        /// Recipients are chosen as in InviteFriends, except that the null case filters to
        /// "app_users". The SDK overload depends on whether a recipient list exists, and the object
        /// id is sent with the ASKFOR action type.
        /// </summary>
        public static void AskForObject(string title, string message, string[] userIds, string objectId, FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debugger.Log(logTag, "AskForObject E: " + (userIds == null ? "all invitalbe users" : "users length:" + userIds.Length));

            List<string> toUsers = null;

            List<object> filters = null;

            if (userIds != null)
            {
                toUsers = new List<string>(userIds);
            }
            else
            {
                filters = new List<object>() { "app_users" };
            }

            var appRequestCallback = new FacebookDelegate<IAppRequestResult>((IAppRequestResult appRequestResult) =>
            {
                Debugger.Log(logTag, "AskForObject X: " + appRequestResult.RawResult);

                ClearBusyingTags();

                if (callback != null)
                {
                    callback(appRequestResult);
                }
            });

            SetBusyingTag();

            if (toUsers != null)
            {
                FB.AppRequest(message, OGActionType.ASKFOR, objectId, toUsers, "", title, appRequestCallback);
            }
            else
            {
                FB.AppRequest(message, OGActionType.ASKFOR, objectId, filters, null, null, "", title, appRequestCallback);
            }
        }

        /// <summary>
        /// Works like AskForObject but sends the object with the SEND action type.
        /// </summary>
        public static void SendObject(string title, string message, string[] userIds, string objectId, FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debugger.Log(logTag, "SendObject E: " + (userIds == null ? "all invitalbe users" : "users length:" + userIds.Length));

            List<string> toUsers = null;

            List<object> filters = null;

            if (userIds != null)
            {
                toUsers = new List<string>(userIds);
            }
            else
            {
                filters = new List<object>() { "app_users" };
            }

            var appRequestCallback = new FacebookDelegate<IAppRequestResult>((IAppRequestResult appRequestResult) =>
            {
                Debugger.Log(logTag, "SendObject X: " + appRequestResult.RawResult);

                ClearBusyingTags();

                if (callback != null)
                {
                    callback(appRequestResult);
                }
            });

            SetBusyingTag();

            if (toUsers != null)
            {
                FB.AppRequest(message, OGActionType.SEND, objectId, toUsers, "", title, appRequestCallback);
            }
            else
            {
                FB.AppRequest(message, OGActionType.SEND, objectId, filters, null, null, "", title, appRequestCallback);
            }
        }

        /// <summary>
        /// Reads the current user's pending app requests with their sender, recipient, data, action
        /// type, object and creation time fields.
        /// </summary>
        public static void GetAppRequests(FacebookDelegate<IGraphResult> callback)
        {
            Debugger.Log(logTag, "GetAppRequests E.");

            string apiPath = "me/apprequests?fields=id,application,to,from,data,message,action_type,object,created_time";

            var graphCallback = new FacebookDelegate<IGraphResult>((IGraphResult graphResult) =>
            {
                Debugger.Log(logTag, "GetAppRequests X: " + graphResult.RawResult);

                if (callback != null)
                {
                    callback(graphResult);
                }
            });

            FB.API(apiPath, HttpMethod.GET, graphCallback);
        }

        /// <summary>
        /// The request id on its own is the Graph path, deleted with an HTTP DELETE.
        /// </summary>
        public static void DeleteAppRequest(string requestId, FacebookDelegate<IGraphResult> callback)
        {
            Debugger.Log(logTag, "DeleteAppRequest E: " + requestId);

            var graphCallback = new FacebookDelegate<IGraphResult>((IGraphResult graphResult) =>
            {
                Debugger.Log(logTag, "DeleteAppRequest X: " + graphResult.RawResult);

                if (callback != null)
                {
                    callback(graphResult);
                }
            });

            FB.API(requestId, HttpMethod.DELETE, graphCallback);
        }

        /// <summary>
        /// Deletes several requests in a single Graph call by joining the ids with commas. For
        /// example, ["a","b","c"] gives "/?ids=a,b,c", and an empty list gives "/?ids=". The Count
        /// read in the first log line needs requestIds to be non-null.
        /// </summary>
        public static void DeleteAppRequests(List<string> requestIds, FacebookDelegate<IGraphResult> callback)
        {
            Debugger.Log(logTag, "DeleteAppRequests E: " + requestIds.Count);

            string fullRequestUrlArgs = "/?ids=";
            for (int i = 0; i < requestIds.Count; i++)
            {
                if (i > 0)
                {
                    fullRequestUrlArgs += ",";
                }

                fullRequestUrlArgs += requestIds[i];
            }

            var graphCallback = new FacebookDelegate<IGraphResult>((IGraphResult graphResult) =>
            {
                Debugger.Log(logTag, "DeleteAppRequests X: " + graphResult.RawResult);

                if (callback != null)
                {
                    callback(graphResult);
                }
            });

            FB.API(fullRequestUrlArgs, HttpMethod.DELETE, graphCallback);
        }

        public static void ShareLink(string link, string picUrl, string title, string description, FacebookDelegate<IShareResult> callback = null)
        {
            Debugger.Log(logTag, "ShareLink E.");

            // Busy is set before the Uri objects are built.
            SetBusyingTag();

            var shareCallback = new FacebookDelegate<IShareResult>((IShareResult shareResult) =>
            {
                ClearBusyingTags();

                Debugger.Log(logTag, "ShareLink X: " + shareResult.RawResult);

                if (callback != null)
                {
                    callback(shareResult);
                }
            });

            // link is always parsed with System.Uri, while a null picUrl is passed as null instead
            // of being parsed.
            FB.ShareLink(new System.Uri(link), title, description, picUrl == null ? null : new System.Uri(picUrl), shareCallback);
        }

        /// <summary>
        /// Records the standard level-achieved app event with levelInfo as the fb_level parameter.
        /// </summary>
        public static void LogLevelEnd(string levelInfo)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("fb_level", levelInfo);
            FB.LogAppEvent("fb_mobile_level_achieved", null, parameters);
        }

        /// <summary>
        /// logPurchase is the purchase amount. itemInfo is stored under fb_num_items as a string,
        /// next to fb_level.
        /// </summary>
        public static void LogPurchase(float logPurchase, string currency, string itemInfo, string levelInfo)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("fb_level", levelInfo);
            parameters.Add("fb_num_items", itemInfo);
            FB.LogPurchase(logPurchase, currency, parameters);
        }

        /// <summary>
        /// Sets LastCloseTag to the "fb" tag while a dialog is pending, and ClearBusyingTags resets
        /// it to an empty string.
        /// </summary>
        private static void SetBusyingTag()
        {
            isBusying = true;
            AppService.LastCloseTag = logTag;
        }

        private static void ClearBusyingTags()
        {
            isBusying = false;
            AppService.LastCloseTag = "";
        }

        /// <summary>
        /// A single flag shared by every dialog method, not a counter. If dialogs overlap, the
        /// first callback to finish clears it for all of them.
        /// </summary>
        private static bool isBusying = false;

        public static bool IsBusying()
        {
            return isBusying;
        }
    }
}
