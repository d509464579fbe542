using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;

namespace GalbeLix.DNC.UI
{
    /// <summary>
    /// The program's settings: the Do Not Call data folder, kept in a small file in the user's
    /// application data folder.
    /// </summary>
    public class AppSettings
    {
        public static AppSettings Default { get; } = new AppSettings();

        public static string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        internal static string SettingsFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GalbeLix", "DNC");

        private static string SettingsFile => Path.Combine(SettingsFolder, "Settings.txt");

        public static string DefaultPathSetting => Path.Combine(SettingsFolder, "Data");

        public static string SupportedInportFileFormats =>
            "Contact files|*.csv;*.txt;*.xls;*.xlsx;*.mdb;*.accdb|Text files (*.csv, *.txt)|*.csv;*.txt|Excel files (*.xls, *.xlsx)|*.xls;*.xlsx|Access databases (*.mdb, *.accdb)|*.mdb;*.accdb";

        /// <summary>
        /// The saved data folder; ok only when a folder was saved and exists. It runs on the pool,
        /// so callers on the UI thread may wait for its Result.
        /// </summary>
        public Task<(bool ok, string path)> GetDatabasePathAsync()
        {
            return Task.Run(() =>
            {
                var path = File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile).Trim() : null;
                return (path != null && Directory.Exists(path), path);
            });
        }

        /// <summary>
        /// Writes the folder before it returns, so a caller on the UI thread stays on it, then hands
        /// the folder to the engine and refreshes the list status, as the main window's start does.
        /// </summary>
        public Task SaveSettingsAsync(string path)
        {
            Directory.CreateDirectory(SettingsFolder);
            File.WriteAllText(SettingsFile, path);
            PelvoLinDncEngine.Default.SetConnection(path);
            ApplicationStatus.Default.UpdateListAge();
            return Task.CompletedTask;
        }
    }
}
