// Stand-in for the Facebook SDK's result interfaces (Facebook.Unity.IResult and the kinds its callbacks get).
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    /// <summary>
    /// ILoginResult here has no AccessToken, unlike the SDK's, which gives the token of a
    /// successful login.
    /// </summary>
    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public string Error { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }

        public static Result LoginCancelled() => new Result { Cancelled = true, RawResult = string.Empty };

        public static Result NotLoggedIn() => new Result { Error = FB.NotLoggedInError, RawResult = string.Empty };
    }
}
