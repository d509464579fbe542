/*
 * Keeps do-not-call lists as flat files under a root folder set by SetConnection. Each area code
 * has its own folder holding the government list, the company list and, for the government list, a
 * text file with the list's date. A list file holds the sorted local numbers as back-to-back
 * seven-byte ASCII records. Find can therefore binary search the file on disk by record index,
 * while imports and single edits load the whole file into a sorted list, change it and rewrite it
 * through PersistList. GetPhoneNumberStatus and Scrub combine both lists with the government
 * list's age, and import outcomes accumulate as messages until ClearStatusData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public class PelvoLinDncEngine : IDncEngine
    {
        private const string FtcListName = "FTC.dat";
        private const string CompanyListName = "Company.dat";
        private const string FtcListDate = "FTC_Date.dat";
        /// <summary>
        /// Every stored record is exactly this many ASCII bytes; a local number of any other length
        /// would shift every later record and break the size check in LoadDncList.
        /// </summary>
        private const int LocalPhonenumberDigitCount = 7;
        /// <summary>
        /// Age in days at which a government list counts as expired; 30 or more days gives the
        /// expired statuses.
        /// </summary>
        private const int FtcListMaxAge = 30;

        /// <summary>
        /// Root of all list folders; until SetConnection runs it is empty, and Path.Combine then
        /// yields paths relative to the working directory.
        /// </summary>
        private string _dncPath = string.Empty;
        /// <summary>
        /// Messages from Import, kept across calls until ClearStatusData.
        /// </summary>
        private readonly List<string> _statusData = new List<string>();

        /// <summary>
        /// Creates the shared instance, which still needs SetConnection before any list is read or
        /// written.
        /// </summary>
        static PelvoLinDncEngine()
        {
            Default = new PelvoLinDncEngine();
        }

        public static IDncEngine Default { get; }

        /// <summary>
        /// Checks the government list first. A hit gives DoNotCallFtc, or its expired form when the
        /// list is 30 or more days old. A miss lets a company hit win, and otherwise gives Ok or
        /// OkFtcListExpired. With no government list, only a company hit is reported and everything
        /// else is ListNotFound. An invalid number throws from Find.
        /// </summary>
        public Status GetPhoneNumberStatus(string phoneNumber)
        {
            var status = Find(phoneNumber, ListType.Ftc);
            if (status != Status.ListNotFound)
            {
                // A government list with no date file has age int.MaxValue, so it counts as
                // expired.
                var listAge = GetListAge(GetAreaCode(phoneNumber), ListType.Ftc);
                if (status == Status.DoNotCallFtc)
                {
                    if (listAge >= FtcListMaxAge) return Status.DoNotCallFtcListExpired;
                    return Status.DoNotCallFtc;
                }

                if (status == Status.Ok)
                {
                    if (Find(phoneNumber, ListType.Company) == Status.DoNotCallCompany) return Status.DoNotCallCompany;

                    if (listAge >= FtcListMaxAge) return Status.OkFtcListExpired;
                    return Status.Ok;
                }
            }
            else
            {
                if (Find(phoneNumber, ListType.Company) == Status.DoNotCallCompany) return Status.DoNotCallCompany;
            }

            return Status.ListNotFound;
        }

        /// <summary>
        ///     Imports a delta (update).  Can also import a full list.
        /// </summary>
        /// <param name="validatedNewList">Bypass list existance checks.  Best case for full imports.</param>
        public void Import(ListType listType, List<DoNotCallRecord> data, DateTime listDate, string areaCode, bool validatedNewList)
        {
            // Date and existence checks apply only to government lists; company batches go
            // straight to the merge.
            if (listType == ListType.Ftc)
            {
                // With no date file this is DateTime.MinValue, so a first import is never skipped;
                // an equal date is not newer, so it is imported again.
                var existingListDate = GetListDate(areaCode, listType);
                if (existingListDate > listDate)
                {
                    _statusData.Add(string.Format(
                        "The existing {0} area code list is newer than the one provided, so import of this area code list will be skipped.",
                        areaCode));
                    return;
                }

                // A change list needs a stored full list to apply to; without one, the area code
                // is skipped with a message rather than an exception.
                if (!FileExists(areaCode, listType) && !validatedNewList)
                {
                    _statusData.Add(
                        string.Format(
                            "Cannot load {0} update list.  Please load the FULL list first. Updates may be performed afterward.",
                            areaCode));
                    return;
                }
            }

            List<string> listOfDncPhoneNumbers = null;
            // A validated list replaces the stored one outright; UpdateType is ignored, and
            // PersistList sorts the numbers.
            if (validatedNewList)
            {
                listOfDncPhoneNumbers = (from p in data select p.PhoneNumber).ToList();
            }
            else
            {
                // Otherwise the stored list, or an empty one, is loaded sorted and each record is
                // applied in order, so a later remove undoes an earlier add in the same batch.
                listOfDncPhoneNumbers = LoadDncList(listType, areaCode);

                foreach (var record in data)
                    if (record.UpdateType == UpdateType.Add)
                    {
                        Add(record.PhoneNumber, ref listOfDncPhoneNumbers);
                    }
                    else
                    {
                        Remove(record.PhoneNumber, ref listOfDncPhoneNumbers);
                    }
            }

            // The date is stored only for government lists; company lists have no date file.
            PersistList(listType, listDate, areaCode, listOfDncPhoneNumbers);
            _statusData.Add(string.Format("{0} imported successfully.", areaCode));
        }

        /// <summary>
        /// Adds one ten-digit number to its area code's company list; government lists are
        /// rejected, and an existing entry returns without rewriting the file.
        /// </summary>
        public void Add(ListType listType, string phoneNumber, DateTime listDate)
        {
            if (listType == ListType.Ftc)
                throw new Exception("Individual phone numbers can only be added to the Company DNC List.");

            if (!IsPhoneNumberValid(phoneNumber)) throw new InvalidPhoneNumberException();

            if (Find(phoneNumber, listType) == Status.DoNotCallCompany) return;

            var areaCode = GetAreaCode(phoneNumber);
            var local = GetLocalNumber(phoneNumber);

            var listOfDncPhoneNumbers = LoadDncList(listType, areaCode);

            Add(local, ref listOfDncPhoneNumbers);

            // The company file is rewritten in full for each single add.
            PersistList(listType, DateTime.Now, areaCode, listOfDncPhoneNumbers);
        }

        public void Update(ListType listType, string areaCode, List<DoNotCallRecord> dncRecords, DateTime listDate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Mirror of Add: only a number already on the company list causes the file to be loaded,
        /// edited and rewritten.
        /// </summary>
        public void Remove(ListType listType, string phoneNumber, DateTime listDate)
        {
            if (listType == ListType.Ftc)
                throw new Exception("Individual phone numbers can only be removed in the Company DNC List.");

            if (!IsPhoneNumberValid(phoneNumber)) throw new InvalidPhoneNumberException();

            if (Find(phoneNumber, listType) != Status.DoNotCallCompany) return;

            var areaCode = GetAreaCode(phoneNumber);
            var local = GetLocalNumber(phoneNumber);

            var listOfDncPhoneNumbers = LoadDncList(listType, areaCode);

            Remove(local, ref listOfDncPhoneNumbers);

            PersistList(listType, DateTime.Now, areaCode, listOfDncPhoneNumbers);
        }

        /// <summary>
        /// Deletes only the files of the given list type; the area code folder goes only once no
        /// file is left in it, so the other list type keeps it.
        /// </summary>
        public void DeleteList(ListType listType, string areaCode)
        {
            var areaCodePath = Path.Combine(_dncPath, areaCode);

            if (listType == ListType.Ftc)
            {
                if (File.Exists(Path.Combine(areaCodePath, FtcListDate)))
                    File.Delete(Path.Combine(areaCodePath, FtcListDate));

                if (File.Exists(Path.Combine(areaCodePath, FtcListName)))
                    File.Delete(Path.Combine(areaCodePath, FtcListName));
            }

            if (listType == ListType.Company)
                if (File.Exists(Path.Combine(areaCodePath, CompanyListName)))
                    File.Delete(Path.Combine(areaCodePath, CompanyListName));

            if (Directory.Exists(areaCodePath) && Directory.GetFiles(areaCodePath).Length == 0) Directory.Delete(areaCodePath);
        }

        /// <summary>
        /// Requires exactly ten characters, each a digit per char.IsDigit; punctuation must be
        /// stripped beforehand, as Scrub does.
        /// </summary>
        public bool IsPhoneNumberValid(string phoneNumber)
        {
            if (phoneNumber.Length != 10) return false;
            foreach (var c in phoneNumber)
                if (!char.IsDigit(c))
                    return false;
            return true;
        }

        public string[] GetStatusData()
        {
            return _statusData.ToArray();
        }

        public void ClearStatusData()
        {
            _statusData.Clear();
        }

        /// <summary>
        /// Probes every three-digit folder name from 100 to 999 for the list file. Government
        /// entries map to the list's age in days, or int.MaxValue without a date file; company
        /// entries always map to int.MaxValue.
        /// </summary>
        public Dictionary<string, int> GetDncAreaCodeLists(ListType listType)
        {
            var dncAreaCodeLists = new Dictionary<string, int>();
            for (var i = 100; i < 1000; i++)
            {
                var path = Path.Combine(_dncPath, i.ToString());

                switch (listType)
                {
                    case ListType.Ftc:
                        path = Path.Combine(path, FtcListName);
                        break;
                    case ListType.Company:
                        path = Path.Combine(path, CompanyListName);
                        break;
                }

                if (File.Exists(path))
                    if (listType == ListType.Ftc)
                        dncAreaCodeLists.Add(i.ToString(), GetListAge(i.ToString(), ListType.Ftc));
                    else
                        dncAreaCodeLists.Add(i.ToString(), int.MaxValue);
            }

            return dncAreaCodeLists;
        }

        /// <summary>
        /// Throws InvalidPhoneNumberException unless the number is exactly ten digits.
        /// </summary>
        public string GetAreaCode(string phoneNumber)
        {
            if (!IsPhoneNumberValid(phoneNumber)) throw new InvalidPhoneNumberException();

            return phoneNumber.Substring(0, 3);
        }

        /// <summary>
        /// Reads the date text that PersistList wrote with ToShortDateString; both sides use the
        /// current culture. Company lists and government lists with no date file give
        /// DateTime.MinValue.
        /// </summary>
        public DateTime GetListDate(string areaCode, ListType listType)
        {
            var path = GetListPath(listType, areaCode);

            var listDatePath = Path.GetDirectoryName(path);

            if (listType == ListType.Ftc)
            {
                listDatePath = Path.Combine(listDatePath, FtcListDate);
                if (!File.Exists(listDatePath)) return DateTime.MinValue;

                string listDate;
                using (var sr = new StreamReader(listDatePath)) listDate = sr.ReadToEnd();
                return Convert.ToDateTime(listDate);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Whole days from the stored date to today. The stored date has no time part, so a list
        /// dated 30 days ago gives 30. Company lists throw, and a missing date gives int.MaxValue.
        /// </summary>
        public int GetListAge(string areaCode, ListType listType)
        {
            if (listType == ListType.Company)
                throw new Exception("Company lists do not expire.");

            if (listType == ListType.Ftc)
            {
                var lastListDate = GetListDate(areaCode, listType);
                return lastListDate != DateTime.MinValue
                    ? Convert.ToInt32(DateTime.Today.Subtract(lastListDate).TotalDays)
                    : int.MaxValue;
            }

            return int.MaxValue;
        }

        /// <summary>
        ///     Takes a data table and scrubs the list.
        /// </summary>
        public DataTable Scrub(DataTable sourceData, string defaultAreaCode, string areaCodeColumnHeader,
            string phoneNumberColumnHeader, ScrubOptions scrubOptions, out ScrubStats stats)
        {
            // Output columns are added by name only, so every column, copied or new, holds
            // strings.
            var output = new DataTable();

            var dncStatusColumnName = "DNC Status";
            var govtDatetimeColumnName = "Govt DNC List Date";

            const string doNotCallString = "Do Not Call";
            const string okString = "OK";
            const string listNotFoundString = "List Not Found";
            const string invalidPhoneNumberString = "Invalid Phone Number";

            // The out struct must have every field set before use; each row later raises exactly
            // one counter.
            stats.Errors = 0;
            stats.Found = 0;
            stats.InvalidPhoneNumbers = 0;
            stats.NoList = 0;
            stats.NotFound = 0;

            foreach (DataColumn dataColumn in sourceData.Columns) output.Columns.Add(dataColumn.ColumnName);

            // If the source already has the status or date columns, they are reused and their
            // copied values overwritten.
            if (!sourceData.Columns.Contains(dncStatusColumnName)) output.Columns.Add(dncStatusColumnName);

            if (!sourceData.Columns.Contains(govtDatetimeColumnName)) output.Columns.Add(govtDatetimeColumnName);

            var areaCode = "";
            var phoneNumber = "";

            foreach (DataRow dataRow in sourceData.Rows)
            {
                // With no area code column, areaCode stays empty for every row; with one, it is
                // read fresh for each row.
                if (areaCodeColumnHeader.Length > 0) areaCode = dataRow[areaCodeColumnHeader].ToString();

                phoneNumber = dataRow[phoneNumberColumnHeader].ToString();

                // The number is stripped to digits and, if not ten digits, the default area code
                // is put in front: 555-1234 with default 864 becomes 8645551234.
                if (areaCode.Trim().Length <= 0)
                {
                    phoneNumber = PhoneNumber.PhoneNumberCharacterStrip(phoneNumber);

                    if (!IsPhoneNumberValid(phoneNumber))
                        phoneNumber = defaultAreaCode + phoneNumber;
                }
                else
                {
                    phoneNumber = PhoneNumber.PhoneNumberCharacterStrip(phoneNumber);

                    // The row's area code is tried before the default and stripped with the
                    // number, so (864) with 123-4567 becomes 8641234567; the default is prefixed
                    // unstripped.
                    if (!IsPhoneNumberValid(phoneNumber))
                    {
                        phoneNumber = areaCode + phoneNumber;
                        phoneNumber = PhoneNumber.PhoneNumberCharacterStrip(phoneNumber);

                        if (!IsPhoneNumberValid(phoneNumber)) phoneNumber = defaultAreaCode + phoneNumber;
                    }
                }

                var newRow = output.NewRow();

                // Copies the source values by position into the leading columns.
                newRow.ItemArray = dataRow.ItemArray;

                if (IsPhoneNumberValid(phoneNumber))
                {
                    // A company hit overrides an Ok or missing government result, but never a
                    // government hit.
                    var status = Find(phoneNumber, ListType.Ftc);

                    if (status == Status.Ok || status == Status.ListNotFound)
                        if (Find(phoneNumber, ListType.Company) == Status.DoNotCallCompany)
                            status = Status.DoNotCallCompany;

                    // Company hits and rows with no list are dated today; government results carry
                    // the stored list date, which is DateTime.MinValue when no date file exists.
                    switch (status)
                    {
                        case Status.DoNotCallCompany:
                            newRow[dncStatusColumnName] = doNotCallString;
                            newRow[govtDatetimeColumnName] = DateTime.Today.ToShortDateString();
                            stats.Found++;
                            break;
                        case Status.DoNotCallFtc:
                        case Status.DoNotCallFtcListExpired:
                            newRow[dncStatusColumnName] = doNotCallString;
                            newRow[govtDatetimeColumnName] =
                                GetListDate(phoneNumber.Substring(0, 3), ListType.Ftc).ToShortDateString();
                            stats.Found++;
                            break;
                        case Status.ListNotFound:
                            newRow[dncStatusColumnName] = listNotFoundString;
                            newRow[govtDatetimeColumnName] = DateTime.Today.ToShortDateString();
                            stats.NoList++;
                            break;
                        case Status.Ok:
                        case Status.OkFtcListExpired:
                            newRow[dncStatusColumnName] = okString;
                            newRow[govtDatetimeColumnName] =
                                GetListDate(phoneNumber.Substring(0, 3), ListType.Ftc).ToShortDateString();
                            stats.NotFound++;
                            break;
                        default:
                            newRow[dncStatusColumnName] = "ERROR";
                            newRow[govtDatetimeColumnName] = DateTime.Today.ToShortDateString();
                            stats.Errors++;
                            break;
                    }
                }
                else
                {
                    newRow[dncStatusColumnName] = invalidPhoneNumberString;
                    newRow[govtDatetimeColumnName] = DateTime.Today.ToShortDateString();
                    stats.InvalidPhoneNumbers++;
                }

                output.Rows.Add(newRow);
            }

            // The filter keeps every row whose status is not Do Not Call, so invalid and unlisted
            // numbers stay.
            if (scrubOptions == ScrubOptions.RemoveDncContacts)
            {
                var completeResultView = output.DefaultView;
                completeResultView.RowFilter = string.Format("[{0}] <> '{1}'", dncStatusColumnName,
                    doNotCallString);
                return completeResultView.ToTable();
            }

            if (scrubOptions == ScrubOptions.GroupDncContacts)
            {
                var completeResultView = output.DefaultView;
                // Sorts by status text and then by the date column as strings, so do-not-call rows
                // end up together.
                completeResultView.Sort = string.Format("[{0}],[{1}]", dncStatusColumnName, govtDatetimeColumnName);
                return completeResultView.ToTable();
            }

            // KeepDncContacts returns all rows in source order.
            return output;
        }

        public int MaxListAge { get; } = FtcListMaxAge;

        /// <summary>
        ///     This sets the repository path.
        /// </summary>
        public void SetConnection(string connection)
        {
            // Every later path is built under this folder, which is created if missing.
            _dncPath = connection;
            if (!Directory.Exists(_dncPath)) Directory.CreateDirectory(_dncPath);
        }


        public string[] GetDncNumbers(string areaCode, ListType listType)
        {
            return LoadDncList(listType, areaCode).ToArray();
        }

        /// <summary>
        /// Reads the whole file and cuts it into seven-byte records, so 21 bytes give three
        /// numbers; leftover bytes throw once reading ends. A missing file gives an empty list.
        /// </summary>
        private List<string> LoadDncList(ListType listType, string areaCode)
        {
            var listOfDncPhoneNumbers = new List<string>();

            var path = GetListPath(listType, areaCode);
            if (FileExists(areaCode, listType))
            {
                var lists = File.ReadAllBytes(path);

                var buffer = new byte[LocalPhonenumberDigitCount];
                var bufferIndex = 0;

                foreach (var b in lists)
                {
                    buffer[bufferIndex] = b;
                    bufferIndex++;

                    if (bufferIndex == LocalPhonenumberDigitCount)
                    {
                        listOfDncPhoneNumbers.Add(BytesToString(buffer));
                        bufferIndex = 0;
                    }
                }

                if (bufferIndex != 0) throw new Exception("Invalid list size.");
            }

            // Sorting with the same string comparison used by PersistList and List.BinarySearch
            // keeps Add's insert positions correct.
            listOfDncPhoneNumbers.Sort(delegate(string x, string y) { return x.CompareTo(y); });

            return listOfDncPhoneNumbers;
        }

        private string GetListPath(ListType listType, string areaCode)
        {
            var path = Path.Combine(_dncPath, areaCode);
            switch (listType)
            {
                case ListType.Ftc:
                    path = Path.Combine(path, FtcListName);
                    break;
                case ListType.Company:
                    path = Path.Combine(path, CompanyListName);
                    break;
            }

            return path;
        }

        /// <summary>
        /// Record count by integer division of the file size, matching the seven-byte layout.
        /// </summary>
        private long GetPhoneNumberCount(string areaCode, ListType listType)
        {
            var path = GetListPath(listType, areaCode);
            if (FileExists(areaCode, listType))
            {
                var file = new FileInfo(path);
                return file.Length / LocalPhonenumberDigitCount;
            }

            return 0;
        }

        /// <summary>
        /// Returns DoNotCallFtc or DoNotCallCompany on a hit, Ok when the list exists without the
        /// number, and ListNotFound when the file is absent; it never returns the expired statuses.
        /// </summary>
        private Status Find(string phoneNumber, ListType listType)
        {
            if (!IsPhoneNumberValid(phoneNumber)) throw new InvalidPhoneNumberException();

            var areaCode = GetAreaCode(phoneNumber);
            var local = GetLocalNumber(phoneNumber);


            var path = GetListPath(listType, areaCode);
            if (File.Exists(path))
            {
                if (BinarySearch(path, local, GetPhoneNumberCount(areaCode, listType)))
                    switch (listType)
                    {
                        case ListType.Ftc:
                            return Status.DoNotCallFtc;
                        case ListType.Company:
                            return Status.DoNotCallCompany;
                        default:
                            return Status.ListNotFound;
                    }

                return Status.Ok;
            }

            return Status.ListNotFound;
        }

        /// <summary>
        /// Binary search over record indexes, reading one record per probe. Records compare as
        /// Int64, which matches the file's string order because every record has seven digits. With
        /// five records, the first probe reads index 2, then narrows to 0–1 or 3–4.
        /// </summary>
        private bool BinarySearch(string basePath, string local, long len)
        {
            var fileStream = new FileStream(basePath, FileMode.Open, FileAccess.Read, FileShare.Read, 8);
            var found = false;
            long arrayMin = 0;
            var arrayMax = len - 1;
            long arrayPointer = 0;
            var localLong = Convert.ToInt64(local);

            while (arrayMin <= arrayMax && !found)
            {
                arrayPointer = (arrayMin + arrayMax) / 2;
                if (localLong < Convert.ToInt64(Read(ref fileStream, arrayPointer)))
                {
                    arrayMax = arrayPointer - 1;
                }
                else if (localLong > Convert.ToInt64(Read(ref fileStream, arrayPointer)))
                {
                    arrayMin = arrayPointer + 1;
                }
                else
                {
                    found = true;
                }
            }

            // After the loop, the first record is also compared directly, and a match there marks
            // the number as found.
            if (Read(ref fileStream, 0) == local) found = true;

            fileStream.Close();

            return found;
        }

        /// <summary>
        /// Seeks to the record's byte offset, position times seven, so index 3 starts at byte 21,
        /// and decodes seven bytes as ASCII.
        /// </summary>
        private string Read(ref FileStream fileStream, long position)
        {
            var reader = new BinaryReader(fileStream);
            reader.BaseStream.Position = position * LocalPhonenumberDigitCount;
            var buffer = new byte[LocalPhonenumberDigitCount];
            reader.Read(buffer, 0, LocalPhonenumberDigitCount);
            return BytesToString(buffer);
        }

        /// <summary>
        /// Keeps the list sorted and free of duplicates; it relies on the list already being
        /// sorted.
        /// </summary>
        private void Add(string localPhoneNumber, ref List<string> dncList)
        {
            // For the list 1000000, 3000000, searching 2000000 returns ~1, so the number is
            // inserted at index 1.
            var index = dncList.BinarySearch(localPhoneNumber);
            if (index >= 0) return;

            // Inserting at the complement of the search result keeps the list sorted.
            dncList.Insert(~index, localPhoneNumber);
        }

        private void Remove(string localPhoneNumber, ref List<string> dncList)
        {
            // Removes the first matching entry; an absent number changes nothing.
            dncList.Remove(localPhoneNumber);
        }

        /// <summary>
        /// Rewrites an area code's list: creates its folder, deletes the old file, then sorts and
        /// writes the records; government lists also get their date file overwritten.
        /// </summary>
        private void PersistList(ListType listType, DateTime listDate, string areaCode, List<string> dncList)
        {
            var listPath = GetListPath(listType, areaCode);
            var areaCodeDirectory = Path.GetDirectoryName(listPath);

            CreateDirectory(areaCodeDirectory);

            if (FileExists(areaCode, listType)) File.Delete(listPath);

            // The file must be in sorted order for Find's binary search to work.
            dncList.Sort(delegate(string x, string y) { return x.CompareTo(y); });
            var byteArray = StringListToByteArray(dncList);

            File.WriteAllBytes(listPath, byteArray);

            if (listType == ListType.Ftc)
                using (var sw = new StreamWriter(Path.Combine(areaCodeDirectory, FtcListDate), false))
                {
                    sw.WriteLine(listDate.ToShortDateString());
                }
        }

        private void CreateDirectory(string directory)
        {
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// The last seven digits of a valid ten-digit number.
        /// </summary>
        private string GetLocalNumber(string phoneNumber)
        {
            if (!IsPhoneNumberValid(phoneNumber)) throw new InvalidPhoneNumberException();

            return phoneNumber.Substring(3);
        }

        private byte[] StringToByteArray(string myString)
        {
            // ASCII gives one byte per digit, which makes each local number a seven-byte record.
            return new ASCIIEncoding().GetBytes(myString);
        }

        private byte[] StringListToByteArray(IEnumerable<string> list)
        {
            var bytes = new List<byte>();
            foreach (var local in list)
                bytes.AddRange(StringToByteArray(local));

            return bytes.ToArray();
        }

        private string BytesToString(byte[] b)
        {
            return new ASCIIEncoding().GetString(b);
        }

        private bool FileExists(string areaCode, ListType listType)
        {
            return File.Exists(GetListPath(listType, areaCode));
        }
    }
}
