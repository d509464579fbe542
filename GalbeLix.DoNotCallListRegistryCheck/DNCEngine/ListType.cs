/*
 * Selects the government list or the company's own list; each area code folder keeps one file per
 * type.
 */
namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public enum ListType
    {
        Ftc,
        Company
    }
}
