namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// Payload for creating a voucher type.
/// </summary>
public sealed record CreateVoucherTypeRequest
{
    /// <summary>System code.</summary>
    public string TypeCode { get; init; } = null!;

    /// <summary>Display label.</summary>
    public string TypeName { get; init; } = null!;

    /// <summary>Optional parent (for filter grouping).</summary>
    public int? ParentTypeId { get; init; }

    /// <summary>
    /// null! only silences nullable warnings; an omitted value arrives as null.
    /// </summary>
    public string VoucherClass { get; init; } = null!;

    /// <summary>
    /// Omitted flags default to false, unlike IsActive.
    /// </summary>
    public bool IsAutoNumbering { get; init; }

    public bool IsSystemType { get; init; }

    /// <summary>Default true — new types should be visible immediately.</summary>
    public bool IsActive { get; init; } = true;
}
