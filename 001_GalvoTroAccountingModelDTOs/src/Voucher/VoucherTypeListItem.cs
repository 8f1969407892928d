namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// One row in the voucher type list. Lightweight projection — no audit fields or RowVersion.
/// </summary>
public sealed record VoucherTypeListItem
{
    public int Id { get; init; }

    /// <summary>
    /// null! only silences nullable warnings; a projection that skips one of these strings leaves
    /// it null.
    /// </summary>
    public string TypeCode { get; init; } = null!;

    public string TypeName { get; init; } = null!;

    /// <summary>Display-only — null when the type has no parent (top-level).</summary>
    public string? ParentTypeName { get; init; }

    public string VoucherClass { get; init; } = null!;

    public bool IsAutoNumbering { get; init; }

    public bool IsSystemType { get; init; }

    public bool IsActive { get; init; }
}
