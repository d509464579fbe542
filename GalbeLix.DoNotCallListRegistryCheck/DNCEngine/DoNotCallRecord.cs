/*
 * One change to an area code's list: a local number and whether it is added or removed.
 */
namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public class DoNotCallRecord
    {
        public string PhoneNumber { get; set; }
        public UpdateType UpdateType { get; set; }
    }
}
