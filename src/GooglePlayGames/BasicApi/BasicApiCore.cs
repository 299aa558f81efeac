using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Delegate for an incoming invitation, with the shouldAutoAccept flag passed alongside it.
    /// </summary>
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    /// <summary>
    /// Represents how data is fetched from the server.
    /// </summary>
    public enum DataSource
    {

        /// <summary>
        /// Indicates that the client should attempt to read from cache, falling
        /// back to the server if the value is not in cache. This is the
        /// default.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Indicates that the client fetch from the server only and will fail
        /// if the server fetch could not be completed.
        /// </summary>
        ReadNetworkOnly = 1,
    }

    /// <summary>
    /// Represents how leaderboard data is collected, either for the public
    /// (all players) or social (those you are connected with) leaderboard.
    /// Setting this data has no impact if you are not querying for a
    /// specific player's score (e.g. PlayerCentered or TopScores).
    /// </summary>
    public enum LeaderboardCollection
    {

        /// <summary>
        /// Indicates that the leaderboard should consider all players, this is
        /// the default.
        /// </summary>
        Public = 1,

        /// <summary>
        /// Indicates that the leaderboard should consider only those players
        /// that the current player is connected to within Google Play Games.
        /// </summary>
        Social = 2,
    }

    /// <summary>
    /// Starting position of the score list.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Default option. Indicates that the list of scores should start from
        /// the top scores as ordered by the leaderboard sort order.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// Indicates that the list of scores should start with the current
        /// player. This option is useful for showing a leaderboard with the
        /// current player in context (e.g. in the middle of the leaderboard)
        /// instead of only showing the top-ranking players.
        /// </summary>
        PlayerCentered = 2,
    }

    /// <summary>
    /// The timespan the score collection should be filtered by.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Collect scores from the past day.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Collect scores for the past week.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Collect scores from the entire history of the leaderboard.
        /// </summary>
        AllTime = 3
    }

    /// <summary>
    /// Describes the current capture mode for the Video UI. This determines what happens with
    /// the video after the user is done recording. 
    /// </summary>
    public enum VideoCaptureMode
    {
        /// <summary>
        /// For internal use. Default, capture mode unknown.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Lets the user record a short game clip, and saves it to a file.
        /// </summary>
        File = 0,
        /// <summary>
        /// Lets the user stream their device to YouTube.
        /// </summary>
        Stream = 1
    }

    /// <summary>
    /// State an in-progress Video capture operation is in.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// For internal use. Unknown state.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// The overlay is shown but no video recording has started.
        /// </summary>
        Shown = 1,
        /// <summary>
        /// The video capture has started. The user can pause or end video capture. The overlay
        /// will also start hiding itself after a timeout.
        /// </summary>
        Started = 2,
        /// <summary>
        /// The user has stopped the video capturing process. 
        /// </summary>
        Stopped = 3,
        /// <summary>
        /// The video capture overlay is no longer being displayed. This is always the
        /// last state indication passed to IVideoOverlayDelegate.OnStateChanged().
        /// </summary>
        Dismissed = 4
    }

    /// <summary>
    /// Unknown is -1, so the default zero is SD rather than Unknown. The names do not follow
    /// resolution: by the comments below, XHD is 1080p and FullHD is 2160p, so choose a member by
    /// its value, not its name. Values rise with resolution from SD at 0 to FullHD at 3, which
    /// allows ordered comparison.
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// For internal use. Unknown Video quality.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Standard Definition, 4:3 ratio.
        /// </summary>
        SD = 0,
        /// <summary>
        /// 720p, 16:9 ratio.
        /// </summary>
        HD = 1,
        /// <summary>
        /// 1080p, 16:9 ratio.
        /// </summary>
        XHD = 2,
        /// <summary>
        /// 2160p, 16:9 ratio.
        /// </summary>
        FullHD = 3
    }
}
