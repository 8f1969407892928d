namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// A single entry in the Cash Book or Bank Book, representing a voucher
/// that affected a cash or bank account.
/// </summary>
public sealed record CashBankBookEntry
{
    public int VoucherId { get; init; }
    /// <summary>
    /// VoucherNo and Narration have no initializer, so unlike the other strings here they stay null
    /// when not set.
    /// </summary>
    public string VoucherNo { get; init; }
    public DateOnly VoucherDate { get; init; }
    public string Narration { get; init; }
    public decimal DrAmount { get; init; }
    public decimal CrAmount { get; init; }
    public decimal RunningBalance { get; init; }
}

/// <summary>
/// Response for the Cash Book report.
/// </summary>
public sealed record CashBookResponse
{
    public decimal OpeningBalance { get; init; }
    public decimal ClosingBalance { get; init; }
    /// <summary>
    /// Defaults to an empty array, so an omitted list reads as zero entries rather than null.
    /// </summary>
    public IReadOnlyList<CashBankBookEntry> Entries { get; init; } = Array.Empty<CashBankBookEntry>();
}

/// <summary>
/// Response for the Bank Book report.
/// </summary>
public sealed record BankBookResponse
{
    public int? BankAccountId { get; init; }
    public string BankAccountName { get; init; } = string.Empty;
    public decimal OpeningBalance { get; init; }
    public decimal ClosingBalance { get; init; }
    public IReadOnlyList<CashBankBookEntry> Entries { get; init; } = Array.Empty<CashBankBookEntry>();
}
