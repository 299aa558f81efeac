// Stand-in for the Facebook SDK (Facebook.Unity.FB): init succeeds, nobody is signed in, a login reports that it was cancelled, calls that need a user report an error; app events are kept in a list and logged.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
    }

    public enum OGActionType
    {
    }

    public static class FB
    {
        public const string NotLoggedInError = "Not logged in to Facebook";

        /// <summary>Stand-in only: app events and purchases that were logged, oldest first.</summary>
        public static readonly List<LoggedAppEvent> LoggedEvents = new List<LoggedAppEvent>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => false;

        /// <summary>
        /// Unlike the SDK, which finishes initializing later, this sets IsInitialized and calls
        /// onInitComplete before returning. It never calls onHideUnity, since no dialog ever opens.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// No login dialog opens and the permissions are ignored. The callback runs before this
        /// method returns, whereas the SDK calls it back later.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            callback?.Invoke(Result.LoginCancelled());
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            callback?.Invoke(Result.LoginCancelled());
        }

        /// <summary>
        /// Does nothing here, while the SDK clears the current access token, which this stub never
        /// has.
        /// </summary>
        public static void LogOut()
        {
        }

        /// <summary>
        /// No Graph request is sent: query, method and formData are ignored, and the callback gets
        /// the not-logged-in error at once.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            callback?.Invoke(Result.NotLoggedIn());
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            callback?.Invoke(Result.NotLoggedIn());
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            callback?.Invoke(Result.NotLoggedIn());
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            callback?.Invoke(Result.NotLoggedIn());
        }

        public static void ActivateApp()
        {
            Record(new LoggedAppEvent("fb_mobile_activate_app", null, null, null));
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record(new LoggedAppEvent(logEvent, valueToSum, null, parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Record(new LoggedAppEvent("fb_mobile_purchase", logPurchase, currency, parameters));
        }

        private static void Record(LoggedAppEvent appEvent)
        {
            lock (LoggedEvents)
                LoggedEvents.Add(appEvent);
            UnityEngine.Debug.Log("[Facebook] " + appEvent);
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                callback?.Invoke(Result.NotLoggedIn());
            }
        }
    }

    /// <summary>Stand-in only: one app event or purchase given to FB.</summary>
    public sealed class LoggedAppEvent
    {
        public readonly string Name;
        public readonly float? Value;
        public readonly string Currency;
        public readonly Dictionary<string, object> Parameters;

        public LoggedAppEvent(string name, float? value, string currency, Dictionary<string, object> parameters)
        {
            Name = name;
            Value = value;
            Currency = currency;
            Parameters = parameters;
        }

        public override string ToString()
        {
            var text = Name;
            if (Value.HasValue)
                text += " " + Value.Value + (Currency != null ? " " + Currency : "");
            if (Parameters != null)
                foreach (var pair in Parameters)
                    text += " " + pair.Key + "=" + pair.Value;
            return text;
        }
    }

    public class AccessToken
    {
        /// <summary>Nobody is signed in, so there is no token.</summary>
        public static AccessToken CurrentAccessToken => null;

        public IEnumerable<string> Permissions { get; } = new List<string>();
    }

    public static class Utilities
    {
        /// <summary>Seconds from the Unix epoch to the given time.</summary>
        public static long TotalSeconds(DateTime dateTime)
        {
            return (long)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
        }
    }
}
