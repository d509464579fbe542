/*
 * Whether a record adds a number to a list or removes it.
 */
namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public enum UpdateType
    {
        Add,
        Remove
    }
}
