/*
 * Init-only request record for creating a bank account tied to a ledger account. IsActive defaults
 * to true when the caller omits it, and an optional opening balance, its date and a statement
 * import id can be supplied in the same request.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record CreateBankAccountRequest
{
    public int LedgerAccountId { get; init; }

    public string BankName { get; init; } = null!;

    public string AccountNumber { get; init; } = null!;

    public string? AccountHolderName { get; init; }

    public string? Ifsccode { get; init; }

    public string? BranchName { get; init; }

    public string? AccountType { get; init; }

    public string? SwiftCode { get; init; }

    public bool IsActive { get; init; } = true;

    /// <summary>When set, posts a balanced opening-balance JE in the same call.</summary>
    public decimal? OpeningBalance { get; init; }

    public DateOnly? OpeningBalanceDate { get; init; }

    public int? StatementImportId { get; init; }
}
