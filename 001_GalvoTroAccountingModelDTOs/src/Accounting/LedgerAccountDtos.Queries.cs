namespace GalvoTro.Accounting.Model.DTOs.Accounting;

/// <summary>
/// Represents a lightweight ledger account list item.
/// </summary>
public sealed record LedgerAccountListItem
{
    /// <summary>
    /// Gets the ledger account identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets the ledger account code.
    /// </summary>
    public string AccountCode { get; init; } = string.Empty;

    /// <summary>
    /// Gets the ledger account name.
    /// </summary>
    public string AccountName { get; init; } = string.Empty;

    /// <summary>
    /// Gets the related account group name.
    /// </summary>
    public string? AccountGroupName { get; init; }

    /// <summary>
    /// Gets the account type.
    /// </summary>
    public string AccountType { get; init; } = string.Empty;

    /// <summary>
    /// Gets a value indicating whether the account is a system account.
    /// </summary>
    public bool IsSystemAccount { get; init; }

    /// <summary>
    /// Gets a value indicating whether the account is active.
    /// </summary>
    public bool IsActive { get; init; }
}

/// <summary>
/// Represents a ledger opening balance response.
/// </summary>
public sealed record LedgerOpeningBalanceResponse
{
    /// <summary>
    /// Gets the opening balance identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets the ledger account identifier.
    /// </summary>
    public int LedgerAccountId { get; init; }

    /// <summary>
    /// Gets the ledger account name.
    /// </summary>
    public string? LedgerAccountName { get; init; }

    /// <summary>
    /// Gets the financial year identifier.
    /// </summary>
    public int FinancialYearId { get; init; }

    /// <summary>
    /// Gets the financial year name.
    /// </summary>
    public string? FinancialYearName { get; init; }

    /// <summary>
    /// Gets the opening debit amount.
    /// </summary>
    public decimal OpeningDebit { get; init; }

    /// <summary>
    /// Gets the opening credit amount.
    /// </summary>
    public decimal OpeningCredit { get; init; }

    /// <summary>
    /// Gets a value indicating whether the opening balance is active.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Gets the UTC creation timestamp.
    /// </summary>
    public DateTime CreatedOn { get; init; }

    /// <summary>
    /// Gets the identifier of the user who created the record.
    /// </summary>
    public string? CreatedBy { get; init; }

    /// <summary>
    /// Gets the UTC last-modified timestamp.
    /// </summary>
    public DateTime? ModifiedOn { get; init; }

    /// <summary>
    /// Gets the identifier of the user who last modified the record.
    /// </summary>
    public string? ModifiedBy { get; init; }
}

/// <summary>
/// Request payload for creating a ledger opening balance.
/// </summary>
public sealed record CreateLedgerOpeningBalanceRequest
{
    /// <summary>
    /// Gets the ledger account identifier.
    /// </summary>
    public required int LedgerAccountId { get; init; }

    /// <summary>
    /// Gets the financial year identifier.
    /// </summary>
    public required int FinancialYearId { get; init; }

    /// <summary>
    /// Gets the opening debit amount.
    /// </summary>
    public decimal OpeningDebit { get; init; }

    /// <summary>
    /// Gets the opening credit amount.
    /// </summary>
    public decimal OpeningCredit { get; init; }
}
