/*
 * Tests the program-side classes (AppSettings, LicenseValidator, DncListUtitilities,
 * ApplicationStatus and Logger) together with the shared engine. Each test starts from a new temp
 * folder, and the constructor points XDG_CONFIG_HOME into it so that settings and license files
 * start empty. Several tests switch the engine's connection between a "data" folder and an empty
 * or older "old" folder, then call UpdateListAge to set up the list state they check.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using GalbeLix.DNC.UI;
using GalbeLix.DNC.UI.Logging;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;
using Xunit;

namespace GalbeLix.DNC.Tests
{
    /// <summary>
    /// The program's own classes; under Mono the user's application data folder follows
    /// XDG_CONFIG_HOME, which points into a fresh folder here.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ProgramTests()
        {
            Directory.CreateDirectory(_folder);
            // The variable is set for the whole process, so each new test instance moves it to its
            // own folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_folder, "config"));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task AppSettingsSavesAFolderHandsItToTheEngineAndAMissingFolderIsNotOk()
        {
            // No folder has been saved yet, so the stored database path is not ok.
            Assert.False((await AppSettings.Default.GetDatabasePathAsync()).ok);
            var data = Path.Combine(_folder, "data");
            PelvoLinDncEngine.Default.SetConnection(data);
            new FtcImporter(PelvoLinDncEngine.Default).Import(WriteList(DateTime.Today.ToString("yyyy-MM-dd") + "_FTC.txt"));
            // The engine is moved to an empty folder and the status refreshed there, so the checks
            // below show that saving the path points the engine back at "data" and refreshes the
            // list status.
            PelvoLinDncEngine.Default.SetConnection(Path.Combine(_folder, "old"));
            ApplicationStatus.Default.UpdateListAge();

            // Settings' OK closes its window after this call, so the write is done before it returns.
            Assert.Equal(TaskStatus.RanToCompletion, AppSettings.Default.SaveSettingsAsync(data).Status);
            // The result is a (ok, path) tuple.
            Assert.Equal((true, data), await AppSettings.Default.GetDatabasePathAsync());
            Assert.Equal(Status.DoNotCallFtc, PelvoLinDncEngine.Default.GetPhoneNumberStatus("8645551234"));
            Assert.Equal(DncListStatus.AllListsUpToDate, ApplicationStatus.Default.DncListStatus);

            Directory.Delete(data, true);
            // With the folder deleted, the saved path is still returned but flagged not ok.
            Assert.Equal((false, data), await AppSettings.Default.GetDatabasePathAsync());
        }

        [Fact]
        public void LicenceIsTrialFromTheEulaDateThenLiteAndNoKeyIsAccepted()
        {
            // With no license file, the EULA is not accepted and the type is Lite.
            Assert.False(LicenseValidator.IsEulaAccepted());
            Assert.Equal(LicenseType.Lite, LicenseValidator.GetLicenseType());

            // The first argument is the EULA acceptance date; with today's date and blank
            // registration fields, the license is Trial.
            LicenseValidator.CreateLicenseFile(DateTime.Today.ToShortDateString(), "", "", "", "", AppSettings.Version);
            Assert.True(LicenseValidator.IsEulaAccepted());
            Assert.Equal(LicenseType.Trial, LicenseValidator.GetLicenseType());
            // This key is refused.
            Assert.False(LicenseValidator.Register("Jane Smith", "Acme", "jane@acme.example", "ABCD-1234-EFGH-5678"));

            // A EULA date 30 days back gives Lite, even with registration details filled in.
            LicenseValidator.CreateLicenseFile(DateTime.Today.AddDays(-30).ToShortDateString(), "Jane Smith", "Acme", "jane@acme.example", "ABCD-1234-EFGH-5678", AppSettings.Version);
            Assert.Equal(LicenseType.Lite, LicenseValidator.GetLicenseType());
        }

        [Fact]
        public async Task ImportListImportsAZippedGovernmentListAndDeletesItsSource()
        {
            PelvoLinDncEngine.Default.SetConnection(Path.Combine(_folder, "data"));
            // The archive holds one full text list dated today.
            var zip = ZipLibraryTests.MakeZip(Path.Combine(_folder, "lists.zip"),
                (DateTime.Today.ToString("yyyy-MM-dd") + "_FTC_Full.txt", "864,5551234\n864,5550000\n"));

            await DncListUtitilities.ImportList(false, zip, true);

            Assert.Equal(Status.DoNotCallFtc, PelvoLinDncEngine.Default.GetPhoneNumberStatus("8645551234"));
            Assert.Equal(Status.Ok, PelvoLinDncEngine.Default.GetPhoneNumberStatus("8645551111"));
            // The source archive is gone after the import.
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void ListStatusIsNoneThenCurrentThenExpiredAsTheEngineCountsIt()
        {
            PelvoLinDncEngine.Default.SetConnection(Path.Combine(_folder, "data"));
            ApplicationStatus.Default.UpdateListAge();
            // An empty data folder gives NoListsFound.
            Assert.Equal(DncListStatus.NoListsFound, ApplicationStatus.Default.DncListStatus);

            var importer = new FtcImporter(PelvoLinDncEngine.Default);
            importer.Import(WriteList(DateTime.Today.ToString("yyyy-MM-dd") + "_FTC.txt"));
            ApplicationStatus.Default.UpdateListAge();
            Assert.Equal(DncListStatus.AllListsUpToDate, ApplicationStatus.Default.DncListStatus);

            PelvoLinDncEngine.Default.SetConnection(Path.Combine(_folder, "old"));
            // The importer holds the engine object, not a folder, so this list lands in the "old"
            // folder the engine now uses; its 30-day-old date gives NotAllListsUpToDate.
            importer.Import(WriteList(DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd") + "_FTC.txt"));
            ApplicationStatus.Default.UpdateListAge();
            Assert.Equal(DncListStatus.NotAllListsUpToDate, ApplicationStatus.Default.DncListStatus);
        }

        private string WriteList(string name)
        {
            var path = Path.Combine(_folder, name);
            // A single 864 entry is enough to create one list.
            File.WriteAllText(path, "864,5551234\n");
            return path;
        }

        [Fact]
        public void LoggerRecordsImportsAndScrubsAndDeletesALog()
        {
            // The logger keeps its logs under the folder it is given.
            var logger = new Logger(_folder);
            // The status messages are joined, each followed by two spaces, as the STATUS check
            // below shows.
            logger.LogImport("GOVT", new[] { "864 imported successfully.", "803 imported successfully." });
            // An empty message set still adds a row, with an empty STATUS.
            logger.LogImport("CUSTOM", new string[0]);
            // The arguments map in order to FILENAME, NUM_DNC, NUM_OK, NUM_NOT_FOUND, NUM_ERRORS
            // and NUM_INVALID, and the counts read back as long.
            logger.LogScrub("contacts.csv", 2, 5, 1, 0, 3);

            Assert.Equal(2, logger.LoadImportLog().Rows.Count);
            // Passing a type to LoadImportLog filters the rows to that type.
            Assert.Equal("864 imported successfully.  803 imported successfully.  ", logger.LoadImportLog("GOVT").Rows.Cast<System.Data.DataRow>().Single()["STATUS"]);
            Assert.Equal("", logger.LoadImportLog("CUSTOM").Rows.Cast<System.Data.DataRow>().Single()["STATUS"]);
            var scrub = logger.LoadScrubLog().Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal(new object[] { "contacts.csv", 2L, 5L, 1L, 0L, 3L },
                new[] { "FILENAME", "NUM_DNC", "NUM_OK", "NUM_NOT_FOUND", "NUM_ERRORS", "NUM_INVALID" }.Select(c => scrub[c]));

            // DeleteLog takes a table name and clears only that log, so the scrub row stays.
            logger.DeleteLog("IMPORT_LOG");
            Assert.Equal(0, logger.LoadImportLog().Rows.Count);
            Assert.Equal(1, logger.LoadScrubLog().Rows.Count);
        }
    }
}
