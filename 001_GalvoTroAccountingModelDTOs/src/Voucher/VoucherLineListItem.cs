/*
 * Read-only record for listing a voucher line, pairing the ledger account and cost center ids with
 * their names; the profit center appears only by name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Voucher;

public sealed record VoucherLineListItem
{
    public long Id { get; init; }
    public int SortOrder { get; init; }
    public int LedgerAccountId { get; init; }
    public string LedgerAccountName { get; init; }
    public decimal DebitAmount { get; init; }
    public decimal CreditAmount { get; init; }
    public string? Narration { get; init; }
    public int? CostCenterId { get; init; }
    public string? CostCenterName { get; init; }
    public string? ProfitCenterName { get; init; }
    public string? PartyType { get; init; }
    public int? PartyId { get; init; }
    public bool IsActive { get; init; }
}
