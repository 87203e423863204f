// Stand-in for the Facebook SDK's access token and result types (Facebook.Unity).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }

    /// <summary>One result shape for every answer: an error, or a dictionary and its JSON text.</summary>
    public class FacebookResult : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public AccessToken AccessToken { get; set; }

        public FacebookResult(Dictionary<string, object> answer)
        {
            ResultDictionary = answer;
            RawResult = JsonConvert.SerializeObject(answer);
        }

        public FacebookResult(string error)
        {
            Error = error;
            RawResult = string.Empty;
            ResultDictionary = new Dictionary<string, object>();
        }
    }

    public class AccessToken
    {
        /// <summary>
        /// Any code can set the current token here. In the Facebook SDK, callers can only read it,
        /// and the SDK sets it when a login succeeds.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }
    }
}
