/*
 * Loads a government do-not-call file, given only by path, into the engine one area code at a
 * time. Import first derives ListDate from the file name, falling back to the file's last write
 * time, then picks a reader by extension. XML files are told apart by the root element's type
 * attribute, and text files by whether the first line holds any non-digit besides commas. Every
 * reader groups records by area code and flushes each group to the engine when the area code
 * changes and once more at the end. Full lists pass true so they replace stored data; change lists
 * pass false so they are merged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.HockeyApp;

namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public class FtcImporter : IDncImporter
    {
        /// <summary>
        /// Format string filled with the file name when the name's date part cannot be read.
        /// </summary>
        const string NamingError = "{0} does not meet the FTC (American) or CRTC (Canadian) naming convention for Do Not Call List Files.  Please ensure that the government Do Not Call files are being downloaded from http://www.donotcall.gov and that you are selecting the FULL list.";

        private readonly IDncEngine _doNotCallEngine;
        public List<string> Data { get; } = new List<string>();


        public FtcImporter(IDncEngine dncEngine)
        {
            _doNotCallEngine = dncEngine;
        }

        /// <summary>
        /// Set by Import(string) before any records are sent and passed with every batch; the
        /// engine skips an area code whose stored date is newer.
        /// </summary>
        public DateTime ListDate { get; private set; }

        public bool IsUpdateList { get; }

        public void Import(List<string> phoneNumberList)
        {
            throw new Exception("Only the file import is available for FTC Do Not Call list imports.");
        }

        public void Import(string filePath)
        {
            var file = new FileInfo(filePath);

            var fileName = file.Name;
            // Underscore-separated parts; a name with no underscore carries no date, so the last
            // write time is used.
            var fileNameParts = fileName.Split('_');
           
            if (fileNameParts.Length < 2)
            {
                ListDate = file.LastWriteTime;
            }
            else
            {
                // Format 2: 2014-09-08_FTC_Active_Sub-Yr.xml
                var dateParsed = fileNameParts[0].Split('-');
                // Anything other than three dash-separated parts in the first segment is read as
                // the numeric form, with the date digits in the second segment before any dot.
                if (dateParsed.Length != 3)
                {
                    // Format 1: FTC_9222014_FTC_Un_all_reg.txt

                    long fileDateInt;
                    try
                    {
                        //Munge date into parsable format.
                        fileDateInt = long.Parse(fileNameParts[1].Split('.')[0]);
                        // The month-day-year digits are formatted as "#0/00/0000" before
                        // parsing, so 9222014 becomes 9/22/2014.
                        var fileDate = fileDateInt.ToString("#0/00/0000");
                        // DateTime.Parse reads the formatted text with the current culture's date
                        // settings.
                        ListDate = DateTime.Parse(fileDate);
                    }
                    catch (Exception e)
                    {
                        // Any parse or format failure is reported to telemetry and then replaced
                        // by the naming error.
                        HockeyClient.Current.TrackException(e);

                        throw new Exception(string.Format(NamingError, fileName));
                    }
                }
                else
                {
                    int year, month, day;

                    // The first segment is read as year, month, day; a non-numeric part gives the
                    // naming error, while numbers outside a valid date make the DateTime
                    // constructor throw its own exception.
                    if (!int.TryParse(dateParsed[0], out year) || !int.TryParse(dateParsed[1], out month) || !int.TryParse(dateParsed[2], out day))
                    {
                        throw new Exception(string.Format(NamingError, fileName));
                    }

                    ListDate = new DateTime(year, month, day);
                }
            }

            // The extension is checked only after the date is read, so a badly named file reports
            // the naming error even when its type is unsupported; case is ignored.
            switch (Path.GetExtension(filePath).ToLower())
            {
                case ".txt":
                case ".csv":
                    ImportFtcTextFile(filePath);
                    break;
                case ".xml":
                    ImportFtcxmlFile(filePath);
                    break;
                default:
                    HockeyClient.Current.TrackEvent("User tried importing a government list from an unsupported file");
                    throw new ArgumentException("Unknown file type");
            }
        }

        public void Import()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Opens the file only to read the root element's type attribute, then hands the path to
        /// the full or change processor, which reads the file again from the start.
        /// </summary>
        private void ImportFtcxmlFile(string filePath)
        {
            using (var sr = new StreamReader(filePath))
            {
                using (var reader = new XmlTextReader(sr))
                {
                    // A null resolver keeps the reader from fetching external DTDs or entities.
                    reader.XmlResolver = null;
                    // The reader moves past the XML declaration to the root element, to check
                    // its type attribute; the chosen processor then reopens the file.
                    reader.MoveToContent();

                    if (reader["type"] == "full")
                    {
                        ProcessFTCFullList_XML(filePath);
                    }
                    else if (reader["type"] == "change")
                    {
                        ProcessFTCUpdate_XML(filePath);
                    }
                    else
                    {
                        throw new ArgumentException("XML file is not in the FTC format.");
                    }
                }
            }
        }

        /// <summary>
        /// Reads a change list: each ac element starts a new area code and each ph element becomes
        /// an add, or a remove when its tt attribute is D. Batches go with false, so the engine
        /// merges them into an existing full list and skips area codes with none stored.
        /// </summary>
        private void ProcessFTCUpdate_XML(string filePath)
        {
            using (var sr = new StreamReader(filePath))
            {
                using (var reader = new XmlTextReader(sr))
                {
                    reader.XmlResolver = null;
                    var previousAreaCode = string.Empty;
                    var dncRecords = new List<DoNotCallRecord>();

                    while (reader.Read())
                    {
                        // End tags of ac also have the name ac but no attributes, so only opening
                        // tags start a new group; the first one has nothing to flush.
                        if (reader.Name.ToLower() == "ac" && reader.AttributeCount > 0)
                        {
                            if (previousAreaCode != string.Empty)
                                _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, false);

                            previousAreaCode = reader["val"];
                            dncRecords.Clear();
                        }

                        if (reader.Name.ToLower() == "ph")
                        {
                            var updateType = UpdateType.Add;
                            // Any tt value other than D is treated as an add.
                            if (reader["tt"] == "D")
                                updateType = UpdateType.Remove;

                            // The val attribute is the full ten-digit number; the seven characters
                            // from index 3 are kept, so 8641234567 stores 1234567.
                            var dncRecord = new DoNotCallRecord
                            {
                                PhoneNumber = reader["val"].Substring(3, 7),
                                UpdateType = updateType
                            };

                            dncRecords.Add(dncRecord);
                        }
                    }

                    // Flushes the last area code, which has no following ac element to trigger it.
                    _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, false);
                }
            }
        }

        /// <summary>
        /// Same walk as the change reader, but every number is an add and batches go with true, so
        /// each area code's stored list is replaced by exactly the numbers read.
        /// </summary>
        private void ProcessFTCFullList_XML(string filePath)
        {
            var previousAreaCode = string.Empty;

            var dncRecords = new List<DoNotCallRecord>();

            using (var sr = new StreamReader(filePath))
            {
                using (var reader = new XmlTextReader(sr))
                {
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        /* FTC 
                         * <?xml version="1.0" encoding="utf-8" ?> 
                         * <telemarketers to="3/22/2014 1:42:35 PM" from="9/22/2014 1:42:35 PM" type="full" as-of="2014-09-08"> 
                         * <ac val="864"> 
                         * <ph val="8641234567" tt="A"/> 
                         */

                        if (reader.Name.ToLower() == "ac" && reader.AttributeCount > 0)
                        {
                            if (previousAreaCode != string.Empty)
                                _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, true);

                            previousAreaCode = reader["val"];
                            dncRecords.Clear();
                        }

                        if (reader.Name.ToLower() == "ph")
                        {
                            var dncRecord = new DoNotCallRecord
                            {
                                PhoneNumber = reader["val"].Substring(3, 7),
                                UpdateType = UpdateType.Add
                            };

                            dncRecords.Add(dncRecord);
                        }
                    }

                    _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, true);
                }
            }
        }

        private void ImportFtcTextFile(string filePath)
        {
            //Peek at the first line.  If it holds anything but digits and commas, it's an update
            var testLine = string.Empty;
            using (var reader = new StreamReader(filePath))
            {
                // An empty file gives a null first line, and Replace then throws.
                testLine = reader.ReadLine().Replace(",", string.Empty);
            }

            var regexAlphaNumericSearchPhrase = "[^0-9]";
            var regexAlphaNumeric = new Regex(regexAlphaNumericSearchPhrase);

            // A full-list line such as 864,1234567 becomes all digits once commas are gone; an
            // update line also carries a change letter in its third field, which the pattern
            // finds.
            if (regexAlphaNumeric.Matches(testLine).Count > 0)
                ProcessFTCUpdate_Text(filePath);
            else
                ProcessFTCFullList_Text(filePath);
        }

        /// <summary>
        /// Each line is read as three area code digits, one separator and the local number, so
        /// 864,1234567 gives area code 864 and local number 1234567.
        /// </summary>
        private void ProcessFTCFullList_Text(string filePath)
        {
            //Unknown format, just assume its the list from the government site.

            using (var reader = new StreamReader(filePath))
            {
                var previousAreaCode = string.Empty;
                var areaCode = string.Empty;
                var localPhoneNumber = string.Empty;
                var dncRecords = new List<DoNotCallRecord>();

                while (reader.Peek() > -1)
                {
                    var dncListEntry = reader.ReadLine();

                    areaCode = dncListEntry.Substring(0, 3);
                    localPhoneNumber = dncListEntry.Substring(4);

                    // Lines for one area code must be contiguous: each run is persisted as the
                    // whole list, so a later run with the same area code replaces the earlier one.
                    if (areaCode != previousAreaCode)
                    {
                        if (previousAreaCode != string.Empty)
                            _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, true);

                        dncRecords.Clear();
                    }

                    previousAreaCode = areaCode;

                    var dncRecord = new DoNotCallRecord
                    {
                        PhoneNumber = localPhoneNumber,
                        UpdateType = UpdateType.Add
                    };
                    dncRecords.Add(dncRecord);
                }

                _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, true);
            }
        }

        /// <summary>
        /// Each comma-separated line carries the ten-digit number in field 0 and the change type in
        /// field 2, where D means remove; a line with fewer than three fields throws.
        /// </summary>
        private void ProcessFTCUpdate_Text(string filePath)
        {
            using (var reader = new StreamReader(filePath))
            {
                var lineParts = new string[0];
                var previousAreaCode = "";

                var dncRecords = new List<DoNotCallRecord>();

                while (reader.Peek() > -1)
                {
                    lineParts = reader.ReadLine().Split(',');

                    if (previousAreaCode != lineParts[0].Substring(0, 3))
                    {
                        if (previousAreaCode != "")
                            _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, false);

                        previousAreaCode = lineParts[0].Substring(0, 3);
                        dncRecords.Clear();
                    }

                    var updateType = UpdateType.Add;
                    if (lineParts[2] == "D")
                        updateType = UpdateType.Remove;

                    var dncRecord = new DoNotCallRecord
                    {
                        PhoneNumber = lineParts[0].Substring(3, 7),
                        UpdateType = updateType
                    };
                    dncRecords.Add(dncRecord);
                }

                // Flushes the final area code; the engine skips any area code that has no full
                // list stored yet.
                _doNotCallEngine.Import(ListType.Ftc, dncRecords, ListDate, previousAreaCode, false);
            }
        }
    }
}
