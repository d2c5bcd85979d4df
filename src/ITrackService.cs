/*
 * Declares tracking calls for a Facebook connect's begin, result and disconnect.
 */
namespace SelbeRix.Analytics
{
    public interface ITrackService
    {
        void LogFbConnectBegin(string tag);

        void LogFbConnectResult(int result, string userId);

        void LogFbDisconnect();
    }
}
