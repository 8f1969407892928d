namespace GalvoTro.Accounting.Model.DTOs.CompanySetup;

/// <summary>
/// Fixed limits for Excel imports.
/// </summary>
public static class PackageLimits
{
    /// <summary>Maximum number of records in an upload.</summary>
    public const int MaxRecords = 50000;

    /// <summary>Maximum number of records for a sync import.</summary>
    public const int MaxSyncRecords = 3000;

    /// <summary>Concurrent imports per company.</summary>
    public const int MaxActiveJobs = 2;

    /// <summary>Maximum runtime of an import in minutes.</summary>
    public const int MaxRunMinutes = 45;

    /// <summary>How long finished / failed jobs are kept, in minutes.</summary>
    public const int KeepFinishedMinutes = 30;

    /// <summary>Preview row cap.</summary>
    public const int PreviewCap = 2000;

    /// <summary>Error list cap.</summary>
    public const int ErrorCap = 1000;

    /// <summary>Warning list cap.</summary>
    public const int WarningCap = 500;

    /// <summary>Record count from which an import counts as very large.</summary>
    public const int LargeImportHint = 5000;

    /// <summary>Record count below which the simpler safe import applies.</summary>
    public const int SafeImportThreshold = 2000;
}
