// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the token, result, delegate and name types
// the game's Facebook code uses. Results are filled by the sign-in stand-in in FB.cs from its local user.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    // App event parameter names go into the string-keyed parameter dictionaries of FB.LogAppEvent.
    public static class AppEventParameterName
    {
        public const string Level = "fb_level";
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        // The signed-in user's token; null while nobody is signed in.
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
    }

    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }

    internal class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IPayResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public long ErrorCode { get; set; }

        // RawResult is the JSON text of the dictionary, as the game parses either one.
        internal static StandInResult Of(Dictionary<string, object> answer)
        {
            return new StandInResult
            {
                ResultDictionary = answer,
                RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(answer)
            };
        }

        internal static StandInResult Failure(string message, int code)
        {
            var result = Of(new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", message }, { "code", code } } }
            });
            result.Error = message;
            result.ErrorCode = code;
            return result;
        }
    }
}
