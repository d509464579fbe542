/*
 * Fetches a version string over HTTP and returns true only when it parses to a version strictly
 * newer than AppSettings.Version, e.g. 1.2.0 against 1.1.9.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace GalbeLix.DNC.UI.Code
{
    internal static class Updater
    {
        public static async Task<bool> IsUpdateable()
        {
            using (var client = new HttpClient())
            {
                var version = Version.Parse(await client.GetStringAsync("https://updates.example/dnclrc.version.txt"));
                var appVersion = Version.Parse(AppSettings.Version);

                return version.CompareTo(appVersion) > 0;
            }
        }
    }
}
