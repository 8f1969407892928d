/*
 * Immutable init-only record carrying the editable fields of one voucher line; its cost center,
 * profit center, party and reference links are nullable and stay null when absent.
 */
namespace GalvoTro.Accounting.Model.DTOs.Voucher;

public sealed record UpdateVoucherLineRequest
{
    public int SortOrder { get; init; }
    public int LedgerAccountId { get; init; }
    public decimal DebitAmount { get; init; }
    /// <summary>
    /// Debit and credit are separate amounts, and the record enforces no rule between them.
    /// </summary>
    public decimal CreditAmount { get; init; }
    public string? Narration { get; init; }
    public int? CostCenterId { get; init; }
    public int? ProfitCenterId { get; init; }
    public string? PartyType { get; init; }
    public int? PartyId { get; init; }
    public string? ReferenceType { get; init; }
    public int? ReferenceId { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}
