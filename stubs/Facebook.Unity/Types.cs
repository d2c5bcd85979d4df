// Stand-in for the Facebook SDK for Unity: the types that src/ uses. A game references the real SDK instead.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// IResult here carries only RawResult; the Facebook SDK's also offers Error, Cancelled and
    /// ResultDictionary.
    /// </summary>
    public interface IResult
    {
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public Result(string rawResult)
        {
            RawResult = rawResult;
        }

        public string RawResult { get; private set; }
    }

    public enum HttpMethod
    {
        GET,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR
    }

    public class AccessToken
    {
        public AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; set; }

        public string UserId { get; private set; }
    }
}
