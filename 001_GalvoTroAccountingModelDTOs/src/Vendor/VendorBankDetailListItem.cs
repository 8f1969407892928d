/*
 * Immutable summary of one vendor bank detail, with default and active flags; RowVersion defaults
 * to an empty array rather than null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorBankDetailListItem
{
    public int Id { get; init; }
    public string BankName { get; init; } = null!;
    public string? AccountNumber { get; init; }
    public string? Ifsccode { get; init; }
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}
