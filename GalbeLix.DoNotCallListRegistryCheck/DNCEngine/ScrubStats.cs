/*
 * Row counts from one Scrub call; each row raises one counter according to its outcome.
 */
namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public struct ScrubStats
    {
        public int Errors;
        public int Found;
        public int NoList;
        public int NotFound;
        public int InvalidPhoneNumbers;
    }
}
