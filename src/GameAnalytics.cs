namespace SelbeRix.Analytics
{
    public static class GameAnalytics
    {
        /// <summary>
        /// Null until InitTrackToFB links it.
        /// </summary>
        public static ITrackService TrackService { get; private set; }

        public static void InitTrackToFB(ITrackService trackService)
        {
            TrackService = trackService;
        }
    }
}
