/*
 * Outcomes of a number lookup; the expired forms mean the government list is 30 or more days old.
 */
namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public enum Status
    {
        Ok,
        DoNotCallFtc,
        DoNotCallCompany,
        ListNotFound,
        OkFtcListExpired,
        DoNotCallFtcListExpired
    }
}
