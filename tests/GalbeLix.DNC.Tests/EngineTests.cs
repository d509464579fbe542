/*
 * Runs the do-not-call engine through its shared Default instance. Each test's constructor points
 * the engine at a "data" subfolder of a new temp folder and clears its status messages, and
 * Dispose deletes the whole folder. Government lists are written as text or XML files and fed
 * through FtcImporter, and company numbers go through Add, Remove or CompanyImporter. Results are
 * read back with GetDncNumbers, GetListDate, GetListAge, GetPhoneNumberStatus, GetDncAreaCodeLists
 * and Scrub. Because every test shares one engine object, test parallelization is turned off for
 * the assembly.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalbeLix.DNC.Tests
{
    /// <summary>
    /// Runs the engine as the program does: PelvoLinDncEngine.Default pointed at a fresh folder.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets its own
        /// folder name under the temp path.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Default is one object shared by every test, so whatever one test leaves in it carries
        /// over unless the constructor resets it.
        /// </summary>
        protected readonly IDncEngine Engine = PelvoLinDncEngine.Default;
        /// <summary>
        /// The importer takes a list's date from a yyyy-MM-dd file-name prefix, so names built from
        /// this value give lists dated today (checked by GetListDate below).
        /// </summary>
        protected static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        public EngineTests()
        {
            // This must run before any import so that lists land under this test's folder, one
            // folder per area code, such as data/212/FTC.dat.
            Engine.SetConnection(Path.Combine(Folder, "data"));
            // Status messages pile up on the shared engine, so they are cleared here; otherwise
            // the Contains checks on GetStatusData could match messages from an earlier test.
            Engine.ClearStatusData();
        }

        public void Dispose()
        {
            // The recursive delete removes the engine's data folder and every list file written by
            // WriteFile.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Writes each string as one line and returns the full path, which is what the importers
        /// take.
        /// </summary>
        protected string WriteFile(string name, params string[] lines)
        {
            var path = Path.Combine(Folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        protected void ImportGovernmentList(string name, params string[] lines)
        {
            // FtcImporter reads the format from the extension and the list date from the name.
            new FtcImporter(Engine).Import(WriteFile(name, lines));
        }

        [Fact]
        public void GovernmentTextListsImportFullThenUpdateAndRefuseOlderOrOrphanUpdates()
        {
            // Full text lists use "area,seven digits" lines, and each area code gets its own list,
            // so 803 is stored apart from 864.
            ImportGovernmentList(Today + "_FTC_Full.txt", "864,5551234", "864,5550000", "803,5559999");
            // Numbers come back sorted, so 5550000 comes before 5551234 even though it was written
            // second.
            Assert.Equal(new[] { "5550000", "5551234" }, Engine.GetDncNumbers("864", ListType.Ftc));
            Assert.Equal(DateTime.Today, Engine.GetListDate("864", ListType.Ftc));

            // Update lines are "ten digits,date,A|D". The doubled A for 5551111 is stored once,
            // and D removes 5551234, leaving {5550000, 5551111}.
            ImportGovernmentList(Today + "_FTC_Update.txt", "8645551111,2014-09-22,A", "8645551111,2014-09-22,A", "8645551234,2014-09-22,D");
            Assert.Equal(new[] { "5550000", "5551111" }, Engine.GetDncNumbers("864", ListType.Ftc));

            // A full list dated 2014-09-08 is older than today's 864 list, so it is refused and
            // 5557777 never appears; the status says the existing list is newer.
            ImportGovernmentList("2014-09-08_FTC_Full.txt", "864,5557777");
            // 212 has no full list to apply this update to, so the import is refused, no 212 file
            // is created and a "Cannot load 212 update list." message is recorded.
            ImportGovernmentList(Today + "_FTC_Update.txt", "2125551111,2014-09-22,A");
            Assert.Equal(new[] { "5550000", "5551111" }, Engine.GetDncNumbers("864", ListType.Ftc));
            Assert.False(File.Exists(Path.Combine(Folder, "data", "212", "FTC.dat")));
            var status = Engine.GetStatusData();
            Assert.Contains("803 imported successfully.", status);
            Assert.Contains(status, s => s.StartsWith("The existing 864 area code list is newer"));
            Assert.Contains(status, s => s.StartsWith("Cannot load 212 update list."));
        }

        [Fact]
        public void GovernmentXmlListsImportFullAndChangeFiles()
        {
            // In the XML form, ph elements carrying ten-digit values sit under an ac element per
            // area code, and tt="A" adds each number.
            ImportGovernmentList(Today + "_FTC_Full.xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\" ?>",
                "<telemarketers type=\"full\" as-of=\"" + Today + "\">",
                "<ac val=\"864\"><ph val=\"8641234567\" tt=\"A\"/><ph val=\"8641112222\" tt=\"A\"/></ac>",
                "<ac val=\"803\"><ph val=\"8035550000\" tt=\"A\"/></ac>",
                "</telemarketers>");
            // A change file applies D and A per number, so 864 loses 1234567 and gains 9998888,
            // while 803 is untouched.
            ImportGovernmentList(Today + "_FTC_Change.xml",
                "<telemarketers type=\"change\">",
                "<ac val=\"864\"><ph val=\"8641234567\" tt=\"D\"/><ph val=\"8649998888\" tt=\"A\"/></ac>",
                "</telemarketers>");

            Assert.Equal(new[] { "1112222", "9998888" }, Engine.GetDncNumbers("864", ListType.Ftc));
            Assert.Equal(new[] { "5550000" }, Engine.GetDncNumbers("803", ListType.Ftc));
            // An XML file whose root is not a telemarketers list of type full or change is refused
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => ImportGovernmentList(Today + "_Other.xml", "<list type=\"other\"/>"));
        }

        [Fact]
        public void GovernmentListDateComesFromEitherFileNameFormatAndBadNamesOrTypesAreRefused()
        {
            var importer = new FtcImporter(Engine);
            // This is the second naming form: "FTC_" followed by the date as month, day and year
            // with no separators, so 9222014 reads as 9/22/2014.
            importer.Import(WriteFile("FTC_9222014_FTC_Un_all_reg.txt", "864,5551234"));
            Assert.Equal(new DateTime(2014, 9, 22), importer.ListDate);

            // Assert.Throws requires the exact type, so a bad name must raise a plain Exception
            // rather than a subclass.
            var naming = Assert.Throws<Exception>(() => importer.Import(WriteFile("FTC_Sept_reg.txt", "864,5551234")));
            Assert.Contains("does not meet the FTC", naming.Message);
            // A yyyy-MMM-dd prefix matches neither accepted form.
            Assert.Throws<Exception>(() => importer.Import(WriteFile("2014-Sep-08_FTC.txt", "864,5551234")));
            // Only the extension is wrong here, so this fails with ArgumentException rather than a
            // naming Exception.
            Assert.Equal("Unknown file type",
                Assert.Throws<ArgumentException>(() => importer.Import(WriteFile(Today + "_FTC.pdf", "864,5551234"))).Message);
        }

        [Fact]
        public void SingleNumberLookupGivesEachStatusAndTheListAge()
        {
            // This sets up 864 as a current list and 803 as a list dated 30 days back, so both
            // fresh and expired cases can be checked.
            ImportGovernmentList(Today + "_FTC_Full.txt", "864,5551234", "864,5550000");
            ImportGovernmentList(DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd") + "_FTC_Full.txt", "803,5551234");
            Engine.Add(ListType.Company, "8645557777", DateTime.Today);
            // 212 has a company entry but no FTC list.
            Engine.Add(ListType.Company, "2125557777", DateTime.Today);

            Assert.Equal(Status.DoNotCallFtc, Engine.GetPhoneNumberStatus("8645551234"));
            Assert.Equal(Status.Ok, Engine.GetPhoneNumberStatus("8645551235"));
            Assert.Equal(Status.DoNotCallCompany, Engine.GetPhoneNumberStatus("8645557777"));
            // A company-list hit wins even when the area code has no FTC list, while a number on
            // no list at all in 212 gives ListNotFound.
            Assert.Equal(Status.DoNotCallCompany, Engine.GetPhoneNumberStatus("2125557777"));
            Assert.Equal(Status.ListNotFound, Engine.GetPhoneNumberStatus("2125551234"));
            // A 30-day-old list counts as expired, yet the status still tells a listed number
            // (DoNotCallFtcListExpired) from an unlisted one (OkFtcListExpired).
            Assert.Equal(Status.DoNotCallFtcListExpired, Engine.GetPhoneNumberStatus("8035551234"));
            Assert.Equal(Status.OkFtcListExpired, Engine.GetPhoneNumberStatus("8035550000"));
            Assert.Equal(0, Engine.GetListAge("864", ListType.Ftc));
            Assert.Equal(30, Engine.GetListAge("803", ListType.Ftc));
            // A missing list reports int.MaxValue days, and company lists have no age, so asking
            // for one throws.
            Assert.Equal(int.MaxValue, Engine.GetListAge("212", ListType.Ftc));
            Assert.Throws<Exception>(() => Engine.GetListAge("864", ListType.Company));
        }

        [Fact]
        public void InvalidNumbersAreRefused()
        {
            // This number has only nine digits.
            Assert.Throws<InvalidPhoneNumberException>(() => Engine.GetPhoneNumberStatus("864555123"));
            Assert.Throws<InvalidPhoneNumberException>(() => Engine.Add(ListType.Company, "86455512a4", DateTime.Today));
            // FTC lists cannot be changed by hand; only company lists accept Add.
            Assert.Throws<Exception>(() => Engine.Add(ListType.Ftc, "8645551234", DateTime.Today));
            // Seven digits without an area code fail, while punctuation around ten digits is
            // accepted.
            Assert.False(PhoneNumber.Validate("555-1234"));
            Assert.True(PhoneNumber.Validate("(864) 555-1234"));
        }

        [Fact]
        public void CompanyListsImportAddRemoveListAndDelete()
        {
            // The duplicate 8645551234 is stored once, and the numbers are split into
            // per-area-code lists, giving 864 and 212.
            new CompanyImporter(Engine).Import(new[] { "8645551234", "2125550000", "8645550000", "8645551234" }.ToList());
            Engine.Add(ListType.Company, "8645559999", DateTime.Today);
            Engine.Remove(ListType.Company, "8645550000", DateTime.Today);

            Assert.Equal(new[] { "5551234", "5559999" }, Engine.GetDncNumbers("864", ListType.Company));
            Assert.Equal(new[] { "5550000" }, Engine.GetDncNumbers("212", ListType.Company));
            // Dictionary key order is not fixed, so the keys are sorted before comparing.
            Assert.Equal(new[] { "212", "864" }, Engine.GetDncAreaCodeLists(ListType.Company).Keys.OrderBy(k => k));

            ImportGovernmentList(Today + "_FTC_Full.txt", "864,5551234");
            Assert.Equal(new[] { "864" }, Engine.GetDncAreaCodeLists(ListType.Ftc).Keys);
            // For an FTC list the value is its age in days, 0 for a list dated today.
            Assert.Equal(0, Engine.GetDncAreaCodeLists(ListType.Ftc)["864"]);

            // Deleting the company 864 list leaves the FTC 864 list, so 8645551234 still reports
            // DoNotCallFtc.
            Engine.DeleteList(ListType.Company, "864");
            Assert.Equal(new[] { "212" }, Engine.GetDncAreaCodeLists(ListType.Company).Keys);
            Assert.Equal(Status.DoNotCallFtc, Engine.GetPhoneNumberStatus("8645551234"));
            Engine.DeleteList(ListType.Ftc, "864");
            // Once both lists for 864 are gone, its area-code folder is removed too.
            Assert.False(Directory.Exists(Path.Combine(Folder, "data", "864")));
        }

        /// <summary>
        /// There is one row per outcome. A blank Area with a full number, an area in the Area
        /// column with a seven-digit phone, a seven-digit phone that falls back to the default area
        /// code, 212 with no list, and a two-digit invalid number.
        /// </summary>
        private DataTable Contacts()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Area");
            table.Columns.Add("Phone");
            table.Rows.Add("ftc", "", "(864) 555-1234");
            table.Rows.Add("company", "864", "555-7777");
            table.Rows.Add("ok", "", "555-0001");
            table.Rows.Add("nolist", "212", "5550000");
            table.Rows.Add("invalid", "", "12");
            return table;
        }

        [Fact]
        public void ScrubMarksCountsAndRemovesOrGroupsDoNotCallContacts()
        {
            ImportGovernmentList(Today + "_FTC_Full.txt", "864,5551234");
            Engine.Add(ListType.Company, "8645557777", DateTime.Today);

            // KeepDncContacts returns every row with a "DNC Status" column added. The counts work
            // out to 2 found (the FTC and company rows), 1 not found, 1 with no list and 1
            // invalid.
            var kept = Engine.Scrub(Contacts(), "864", "Area", "Phone", ScrubOptions.KeepDncContacts, out var stats);
            Assert.Equal(new[] { "Do Not Call", "Do Not Call", "OK", "List Not Found", "Invalid Phone Number" },
                kept.Rows.Cast<DataRow>().Select(r => r["DNC Status"]));
            Assert.Equal(new[] { 0, 2, 1, 1, 1 },
                new[] { stats.Errors, stats.Found, stats.NoList, stats.NotFound, stats.InvalidPhoneNumbers });

            // With no area column, every short number takes the default 864, so the "nolist" row
            // becomes 8645550000, which is on no list and stays; only the two Do Not Call rows are
            // dropped.
            var removed = Engine.Scrub(Contacts(), "864", "", "Phone", ScrubOptions.RemoveDncContacts, out stats);
            Assert.Equal(new[] { "ok", "nolist", "invalid" }, removed.Rows.Cast<DataRow>().Select(r => r["Name"]));
            Assert.Equal(2, stats.Found);

            // GroupDncContacts puts rows with the same status together, here in the alphabetical
            // order of the status text.
            var grouped = Engine.Scrub(Contacts(), "864", "Area", "Phone", ScrubOptions.GroupDncContacts, out stats);
            Assert.Equal(new[] { "Do Not Call", "Do Not Call", "Invalid Phone Number", "List Not Found", "OK" },
                grouped.Rows.Cast<DataRow>().Select(r => r["DNC Status"]));
        }
    }
}
