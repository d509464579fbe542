/*
 * Turns a list of ten-digit numbers into company do-not-call entries. The numbers are sorted so
 * that equal area codes sit together. Each run is then split into its three-digit area code and
 * the remaining digits, and sent to the engine as an add-only batch with today's date. Because the
 * batch is passed with false, the engine merges it into that area code's stored company list. A
 * list must be set before the parameterless Import runs.
 */
using System;
using System.Collections.Generic;

namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public class CompanyImporter : IDncImporter
    {
        private readonly IDncEngine _doNotCallEngine;

        public CompanyImporter(IDncEngine dncEngine)
        {
            _doNotCallEngine = dncEngine;
        }

        public List<string> PhoneNumberList { get; set; }

        public void Import(string filePath)
        {
            throw new NotSupportedException();
        }

        public void Import(List<string> phoneNumberList)
        {
            PhoneNumberList = phoneNumberList;
            Import();
        }

        public void Import()
        {
            // Sorting makes each area code one contiguous run, so each is sent once; a null list
            // throws here.
            PhoneNumberList.Sort(delegate(string x, string y) { return x.CompareTo(y); });
            string areaCode = "",
                previousAreaCode = "";
            var companyDncRecords = new List<DoNotCallRecord>();
            foreach (string phoneNumber in PhoneNumberList)
            {
                // Each number needs at least three characters or Substring throws; 8641234567
                // splits into 864 and 1234567.
                areaCode = phoneNumber.Substring(0, 3);
                if (areaCode != previousAreaCode)
                {
                    if (previousAreaCode != string.Empty)
                    {
                        _doNotCallEngine.Import(ListType.Company, companyDncRecords, DateTime.Today, previousAreaCode, false);
                        companyDncRecords.Clear();
                    }

                    previousAreaCode = areaCode;
                }

                companyDncRecords.Add(new DoNotCallRecord
                {
                    PhoneNumber = phoneNumber.Substring(3),
                    UpdateType = UpdateType.Add
                });
            }

            // Flushes the last run, which has no following area code change to trigger it.
            _doNotCallEngine.Import(ListType.Company, companyDncRecords, DateTime.Today, areaCode, false);
        }
    }
}
