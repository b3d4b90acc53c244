// Stand-in for the Facebook sign-in and Graph service (Facebook.Unity): Init succeeds and calls
// back, nobody is ever logged in, a login calls back with an error, and every API call calls back
// with an error reply, since there is no server. Facebook.MiniJSON's Json.Deserialize and the
// score helper Util.DeserializeScores (from Facebook's examples) hand the parsing on to
// System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    class ErrorResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }
    }

    public static class FB
    {
        /// <summary>The Graph queries asked for, in order.</summary>
        public static readonly List<string> Requests = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        internal static void Reset()
        {
            IsInitialized = false;
            Requests.Clear();
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// ActivateApp does nothing here, while the real SDK logs an app activation event for it.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string error = "No Facebook server in this build";
            callback?.Invoke(new ErrorResult { Error = error, RawResult = ErrorReply(error) });
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            Requests.Add(method + " " + query);
            string error = "No Facebook server for " + query;
            callback?.Invoke(new ErrorResult { Error = error, RawResult = ErrorReply(error) });
        }

        /// <summary>
        /// The error reply holds only error.message, without the type and code fields that a Graph
        /// error reply carries.
        /// </summary>
        static string ErrorReply(string message)
        {
            return JsonSerializer.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, string> { { "message", message } } } });
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or double.</summary>
        public static object Deserialize(string json)
        {
            // A null string makes JsonDocument.Parse throw ArgumentNullException, which this catch
            // does not take, while MiniJSON's Deserialize returns null for null input.
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    public static class Util
    {
        /// <summary>The "data" list of a Graph scores reply; anything else gives an empty list.</summary>
        public static List<object> DeserializeScores(string response)
        {
            var reply = Json.Deserialize(response ?? string.Empty) as Dictionary<string, object>;
            object data;
            if (reply != null && reply.TryGetValue("data", out data) && data is List<object> scores)
                return scores.Where(s => s is Dictionary<string, object> d && d.ContainsKey("score") && d.ContainsKey("user")).ToList();
            return new List<object>();
        }
    }
}
