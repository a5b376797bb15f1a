// Stand-in for the account / billing server's client SDK (the two namespaces the game imports for it,
// written from the callers). No server: each Api call answers through its
// callback (at once; UseCredit the next frame) and is kept in a list tests can read. Billing answers unpaid.
using System;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VELSALIO.Model
{
    public class User
    {
        public string uuid, username, email;
        public bool authenticated;
        public UserProfile profile = new UserProfile();
        public Wallet[] wallets;

        public static User Guest() => new User { uuid = "", username = "guest", email = "", wallets = new Wallet[0] };
    }

    public class UserProfile
    {
        public string nickname, emoji;
        public int handed, level, tee;
        /// <summary>Game settings as JSON text (a JSON object sent instead is kept as its text).</summary>
        [JsonConverter(typeof(JsonTextConverter))]
        public string settings;
    }

    /// <summary>type is "Credit" or "Point".</summary>
    public class Wallet
    {
        public string type;
        public int balance;
    }

    public enum ErrorType { None, Network, Unauthorized, PaymentRequired, Server }

    internal class JsonTextConverter : JsonConverter<string>
    {
        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null) return null;
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) => writer.WriteValue(value);
    }
}

namespace VELSALIO.Web
{
    using VELSALIO.Model;

    public static class Api
    {
        public class Response
        {
            public int statusCode;
            public ErrorType errorType;
            public HTTPRequest request = new HTTPRequest();
            public bool IsSuccess => statusCode >= 200 && statusCode < 300;
        }

        public class UseCreditCall { public string action, target, count, uuid, serialNumber; public bool paid; }
        public class EarnPointCall { public User user; public string reason; public int amount, statusCode; }
        public class ActivityUpload { public string uuid; public IVUserActivityManager.IVUserActivity activity; }

        // What each call was sent, in order (users copied as sent).
        public static readonly List<UseCreditCall> UseCreditCalls = new List<UseCreditCall>();
        public static readonly List<User> UserSettingUpdates = new List<User>();
        public static readonly List<EarnPointCall> EarnPointCalls = new List<EarnPointCall>();
        public static readonly List<ActivityUpload> UploadedActivities = new List<ActivityUpload>();

        /// <summary>FOR TESTS ONLY (internal, visible to the Tests assembly): UseCredit pays while set;
        /// otherwise it answers unpaid (402, PaymentRequired).</summary>
        internal static bool PayForTests;

        /// <summary>FOR TESTS ONLY: EarnPoint answers this status code while it is set.</summary>
        internal static int EarnPointStatusForTests;

        /// <summary>FOR TESTS ONLY: unpaid again, kept calls cleared.</summary>
        internal static void ResetForTests()
        {
            PayForTests = false;
            EarnPointStatusForTests = 0;
            UseCreditCalls.Clear();
            UserSettingUpdates.Clear();
            EarnPointCalls.Clear();
            UploadedActivities.Clear();
        }

        public static void UseCredit(string action, string target, string count, string uuid, string serialNumber, Action<Response> callback)
        {
            bool paid = PayForTests;
            UseCreditCalls.Add(new UseCreditCall { action = action, target = target, count = count, uuid = uuid, serialNumber = serialNumber, paid = paid });
            // Answered the next frame, as a network reply.
            UnityMainThreadDispatcher.Instance().Enqueue(() => callback?.Invoke(paid ? Answer(200) : Answer(402, ErrorType.PaymentRequired)));
        }

        /// <summary>200 for a user with a uuid, else 401.</summary>
        public static void UpdateUserSetting(User user, Action<Response> callback)
        {
            UserSettingUpdates.Add(Copy(user));
            callback?.Invoke(AccountAnswer(user));
        }

        /// <summary>200 for a user with a uuid, else 401 (or the test's EarnPointStatusForTests).</summary>
        public static void EarnPoint(User user, string reason, int amount, Action<Response> callback)
        {
            var response = EarnPointStatusForTests != 0 ? Answer(EarnPointStatusForTests, ErrorType.Server) : AccountAnswer(user);
            EarnPointCalls.Add(new EarnPointCall { user = Copy(user), reason = reason, amount = amount, statusCode = response.statusCode });
            callback?.Invoke(response);
        }

        public static void UploadUserActivity(string uuid, IVUserActivityManager.IVUserActivity activity, Action<Response> callback)
        {
            UploadedActivities.Add(new ActivityUpload { uuid = uuid, activity = activity });
            callback?.Invoke(Answer(200));
        }

        private static Response AccountAnswer(User user) =>
            user != null && !string.IsNullOrEmpty(user.uuid) ? Answer(200) : Answer(401, ErrorType.Unauthorized);

        private static Response Answer(int statusCode, ErrorType errorType = ErrorType.None) =>
            new Response { statusCode = statusCode, errorType = errorType };

        private static User Copy(User user) => user == null ? null : JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(user));
    }
}
