// Stand-in for the HockeyApp crash-reporting SDK, which no registry serves: it keeps the calls
// the program makes and sends nothing anywhere.
using System;

namespace Microsoft.HockeyApp
{
    public class HockeyClient
    {
        public static HockeyClient Current { get; } = new HockeyClient();

        public void TrackException(Exception exception)
        {
        }

        public void TrackEvent(string eventName)
        {
        }
    }
}
