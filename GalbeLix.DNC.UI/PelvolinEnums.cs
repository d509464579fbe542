// ReSharper disable once CheckNamespace

namespace GalbeLix.DNC.UI
{
    // ReSharper disable once UnusedType.Global
    public enum ErrorType
    {
        Warning,
        Severe
    }

    // ReSharper disable once UnusedType.Global
    public enum LicenseType
    {
        Full,
        Trial,
        Lite
    }

    // ReSharper disable once UnusedType.Global
    public enum FileType
    {
        Csv,
        Excel,
        Access
    };

    /// <summary>
    /// DncStatusViewModel handles exactly these three members and throws for others. Extend it when
    /// adding one.
    /// </summary>
    public enum DncListStatus
    {
        NoListsFound,
        AllListsUpToDate,
        NotAllListsUpToDate
    }
}
