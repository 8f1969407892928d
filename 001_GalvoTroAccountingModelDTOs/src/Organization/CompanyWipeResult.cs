namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// Result returned after a wipe. Reports how much was
/// deleted and whether the company row was also removed.
/// </summary>
public sealed record CompanyWipeResult
{
    /// <summary>Total rows deleted across all transaction tables.</summary>
    public long RowsDeleted { get; init; }

    /// <summary>Number of tables that had rows.</summary>
    public int TablesTouched { get; init; }

    /// <summary>True when the company row itself was permanently removed.</summary>
    public bool CompanyDeleted { get; init; }

    /// <summary>
    /// Defaults to an empty string, so a result built without a message still carries a non-null
    /// value.
    /// </summary>
    public string Message { get; init; } = string.Empty;
}
