/*
 * Choices for Scrub's result: drop do-not-call rows, keep every row in order, or sort rows by
 * status and list date.
 */
namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public enum ScrubOptions
    {
        RemoveDncContacts,
        KeepDncContacts,
        GroupDncContacts
    }
}
