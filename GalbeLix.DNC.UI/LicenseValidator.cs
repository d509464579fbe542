using System;
using System.IO;
using Licensing;

namespace GalbeLix.DNC.UI
{
    /// <summary>
    /// The licence file: the EULA date, the registrant's name, company and email, the registration
    /// key and the program version, a line each. Keys are checked by the licence server.
    /// </summary>
    public static class LicenseValidator
    {
        private const int TrialDays = 30;

        private static string LicenseFile => Path.Combine(AppSettings.SettingsFolder, "License.txt");

        public static void CreateLicenseFile(string eulaDate, string name, string company, string email, string key, string version)
        {
            Directory.CreateDirectory(AppSettings.SettingsFolder);
            File.WriteAllLines(LicenseFile, new[] { eulaDate, name, company, email, key, version });
        }

        public static bool IsEulaAccepted()
        {
            return File.Exists(LicenseFile);
        }

        /// <summary>
        /// Full only with a key the licence server accepts; Trial for TrialDays from the EULA date;
        /// else Lite.
        /// </summary>
        public static LicenseType GetLicenseType()
        {
            if (!IsEulaAccepted()) return LicenseType.Lite;
            var license = File.ReadAllLines(LicenseFile);
            if (LicenseServer.IsKeyValid(license[1], license[2], license[3], license[4])) return LicenseType.Full;
            return DateTime.Today < DateTime.Parse(license[0]).AddDays(TrialDays) ? LicenseType.Trial : LicenseType.Lite;
        }

        /// <summary>
        /// Stores the registrant's details and key, keeping the EULA date, once the licence server
        /// accepts the key.
        /// </summary>
        public static bool Register(string name, string company, string email, string key)
        {
            if (!LicenseServer.IsKeyValid(name, company, email, key)) return false;
            CreateLicenseFile(File.ReadAllLines(LicenseFile)[0], name, company, email, key, AppSettings.Version);
            return true;
        }
    }
}
