namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Balance of a statement import as the server computes it, with the bank account it belongs to.
/// </summary>
public sealed record StatementBalanceInfo
{
    public int ImportId { get; init; }
    public int? BankAccountId { get; init; }
    public string? BankName { get; init; }
    public string? AccountNumber { get; init; }
    public decimal OpeningBalance { get; init; }
    public decimal TotalDebits { get; init; }
    public decimal TotalCredits { get; init; }
    public decimal ClosingBalance { get; init; }
}
