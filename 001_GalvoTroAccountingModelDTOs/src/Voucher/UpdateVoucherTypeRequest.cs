namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// Payload for updating an existing voucher type.
/// </summary>
public sealed record UpdateVoucherTypeRequest
{
    /// <summary>
    /// null! only silences nullable warnings; an omitted string arrives as null.
    /// </summary>
    public string TypeCode { get; init; } = null!;

    /// <summary>New display label.</summary>
    public string TypeName { get; init; } = null!;

    /// <summary>Optional new parent (for filter grouping).</summary>
    public int? ParentTypeId { get; init; }

    public string VoucherClass { get; init; } = null!;

    /// <summary>
    /// No initializers here: an omitted flag, IsActive included, becomes false.
    /// </summary>
    public bool IsAutoNumbering { get; init; }

    public bool IsSystemType { get; init; }

    /// <summary>Soft-delete toggle — false hides the row from new-voucher pickers.</summary>
    public bool IsActive { get; init; }

    /// <summary>Concurrency token from the prior read — passed back for optimistic concurrency.</summary>
    public byte[] RowVersion { get; init; } = null!;
}
