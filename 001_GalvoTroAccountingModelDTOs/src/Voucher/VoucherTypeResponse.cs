/*
 * Gives the output shape of a voucher type, with its optional parent, its class, its numbering and
 * status flags, and a RowVersion concurrency token.
 */
namespace GalvoTro.Accounting.Model.DTOs.Voucher;

public sealed record VoucherTypeResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string TypeCode { get; init; } = null!;
    public string TypeName { get; init; } = null!;
    public int? ParentTypeId { get; init; }
    public string? ParentTypeName { get; init; }
    public string VoucherClass { get; init; } = null!;
    public bool IsAutoNumbering { get; init; }
    public bool IsSystemType { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
