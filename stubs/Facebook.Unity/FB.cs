// Stand-in for the Facebook SDK for Unity and the Facebook service behind it: the members that src/
// calls, answering from their own arguments and what it keeps in memory. A game references the real
// SDK instead. FB_USER_ID names the account that the login dialog signs in; unset, the person cancels.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        private static HideUnityDelegate onHideUnity;
        private static readonly Dictionary<string, string> requests = new Dictionary<string, string>();
        private static int lastRequestId;
        private static int lastPostId;

        public static bool IsInitialized { get; set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// This stub marks the SDK initialized and runs onInitComplete before it returns, unlike
        /// the Facebook SDK, which reads an app id and reports completion later, once its platform
        /// setup is done.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse = null)
        {
            IsInitialized = true;
            if (onHideUnity != null)
            {
                FB.onHideUnity = onHideUnity;
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // No login dialog is shown here: the account that FB_USER_ID names is signed in, or
            // the login is cancelled when it is unset or empty, and the answer comes before the
            // call returns, whereas the Facebook SDK answers once the person closes its dialog.
            string userId = Environment.GetEnvironmentVariable("FB_USER_ID");
            AccessToken.CurrentAccessToken = string.IsNullOrEmpty(userId) ? null : new AccessToken(userId);
            Dialog(callback, IsLoggedIn ? "{\"user_id\":" + Json(userId) + ",\"granted_permissions\":" + Json(permissions) + "}" : "{\"cancelled\":true}");
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            KeepRequest(message, null, null, to, filters, title, callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            KeepRequest(message, actionType.ToString(), objectId, to, null, title, callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            KeepRequest(message, actionType.ToString(), objectId, null, filters, title, callback);
        }

        private static void KeepRequest(string message, string actionType, string objectId, IEnumerable<string> to, IEnumerable<object> filters, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            string id = (++lastRequestId).ToString();
            requests[id] = "{\"id\":" + Json(id) + ",\"message\":" + Json(message) + ",\"title\":" + Json(title) + ",\"to\":" + Json(to) + ",\"filters\":" + Json(filters) + ",\"action_type\":" + Json(actionType) + ",\"object_id\":" + Json(objectId) + "}";
            Dialog(callback, requests[id]);
        }

        /// <summary>
        /// Unlike the Facebook SDK, which sends the query to the Graph API, this stub answers from
        /// its in-memory request list and the current token, and reads no fields from the query but
        /// invitable_friends.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            string answer;
            if (!IsLoggedIn)
            {
                answer = "{\"error\":\"nobody is logged in\"}";
            }
            else if (method == HttpMethod.DELETE)
            {
                string ids = query.StartsWith("/?ids=") ? query.Substring("/?ids=".Length) : query;
                answer = "{" + string.Join(",", ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => Json(id) + ":" + (requests.Remove(id) ? "true" : "false"))) + "}";
            }
            else if (query.StartsWith("me/apprequests"))
            {
                answer = "{\"data\":[" + string.Join(",", requests.Values) + "]}";
            }
            else
            {
                answer = "{\"id\":" + Json(AccessToken.CurrentAccessToken.UserId) + ",\"friends\":{\"data\":[]}" + (query.Contains("invitable_friends") ? ",\"invitable_friends\":{\"data\":[]}" : "") + "}";
            }
            callback(new Result(answer));
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Dialog(callback, "{\"postId\":" + Json((++lastPostId).ToString()) + ",\"link\":" + Json(contentURL.OriginalString) + ",\"title\":" + Json(contentTitle) + ",\"description\":" + Json(contentDescription) + (photoURL == null ? "" : ",\"picture\":" + Json(photoURL.OriginalString)) + "}");
        }

        public static void ActivateApp()
        {
            Console.WriteLine("[FB event] ActivateApp");
        }

        /// <summary>
        /// Events are only printed to the console in this stub; the Facebook SDK sends them to
        /// Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Console.WriteLine("[FB event] " + logEvent + (valueToSum == null ? "" : " " + valueToSum) + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            Console.WriteLine("[FB event] fb_mobile_purchase " + logPurchase + " " + currency + Format(parameters));
        }

        // A dialog hides the game as it opens and shows it again before it answers.
        private static void Dialog<T>(FacebookDelegate<T> callback, string answer) where T : IResult
        {
            if (onHideUnity != null)
            {
                onHideUnity(false);
                onHideUnity(true);
            }
            callback((T)(IResult)new Result(answer));
        }

        private static string Format(Dictionary<string, object> parameters)
        {
            return parameters == null ? "" : string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value));
        }

        private static string Json(string value)
        {
            return value == null ? "null" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Json(IEnumerable<object> values)
        {
            return values == null ? "null" : "[" + string.Join(",", values.Select(v => Json(v.ToString()))) + "]";
        }
    }
}
