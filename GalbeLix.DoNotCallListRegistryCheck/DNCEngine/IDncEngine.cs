/*
 * Operations of a do-not-call store: looking up a number's status, importing or editing
 * per-area-code lists, reporting list dates and ages, scrubbing a table of contacts and collecting
 * import messages.
 */
using System.Collections.Generic;
using System.Data;

namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public interface IDncEngine
    {
        int MaxListAge { get; }

        Status GetPhoneNumberStatus(string phoneNumber);
        void Add(ListType listType, string phoneNumber, System.DateTime listDate);
        void Update(ListType listType, string areaCode, List<DoNotCallRecord> dncRecords, System.DateTime listDate);
        void Remove(ListType listType, string phoneNumber, System.DateTime listDate);
        void DeleteList(ListType listType, string areaCode);
        /// <summary>
        /// PelvoLinDncEngine treats importRawList true as replacing the stored list with data, and
        /// false as merging the records into it.
        /// </summary>
        void Import(ListType listType, List<DoNotCallRecord> data, System.DateTime listDate, string areaCode, bool importRawList);
        Dictionary<string, int> GetDncAreaCodeLists(ListType listType);
        bool IsPhoneNumberValid(string phoneNumber);
        string GetAreaCode(string phoneNumber);
        int GetListAge(string areaCode, ListType listType);
        System.DateTime GetListDate(string areaCode, ListType listType);

        DataTable Scrub(DataTable sourceData, string defaultAreaCode, string areaCodeColumnHeader,
            string phoneNumberColumnHeader, ScrubOptions scrubOptions, out ScrubStats stats);

        void SetConnection(string connection);
        string[] GetStatusData();
        void ClearStatusData();
        string[] GetDncNumbers(string areaCode, ListType listType);
    }
}
