namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Create a Cash/Bank account (summary only, no transactions).
/// </summary>
public sealed record CreateCashBankAccountRequest
{
    /// <summary>
    /// null! only silences nullable warnings; AccountName stays null unless the caller or
    /// deserializer sets it.
    /// </summary>
    public string AccountName { get; init; } = null!;
    public string AccountType { get; init; } = null!; // BANK, CASH, RECEIPT, etc.
    public int? LedgerAccountId { get; init; } // Required for manual accounts, optional for derived
    public int? BankAccountId { get; init; } // Link to bank detail
    public int? CashAccountId { get; init; } // Link to cash detail
    public decimal CurrentBalance { get; init; } = 0m; // Opening balance
    public bool IsActive { get; init; } = true;
}

/// <summary>
/// Update a Cash/Bank account.
/// </summary>
public sealed record UpdateCashBankAccountRequest
{
    public string AccountName { get; init; } = null!;
    public string AccountType { get; init; } = null!;
    public int? LedgerAccountId { get; init; }
    public int? BankAccountId { get; init; }
    public int? CashAccountId { get; init; }
    /// <summary>
    /// Unlike the create request, these have no defaults: an omitted CurrentBalance becomes 0 and
    /// an omitted IsActive becomes false.
    /// </summary>
    public decimal CurrentBalance { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Send back the RowVersion from CashBankAccountResponse unchanged so the update is checked
    /// against the version that was read.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}

/// <summary>
/// Response for a Cash/Bank account.
/// </summary>
public sealed record CashBankAccountResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string AccountName { get; init; } = null!;
    public string AccountType { get; init; } = null!;
    public int? LedgerAccountId { get; init; }
    public string? LedgerAccountName { get; init; }
    public int? BankAccountId { get; init; }
    public string? BankName { get; init; }
    public int? CashAccountId { get; init; }
    public string? CashAccountName { get; init; }
    public decimal CurrentBalance { get; init; }
    public DateTime LastUpdatedOn { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two responses with equal bytes in
    /// separate arrays are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}

/// <summary>
/// Simplified list item for Cash/Bank accounts.
/// </summary>
public sealed record CashBankAccountListItem
{
    public int Id { get; init; }
    public string AccountName { get; init; } = null!;
    public string AccountType { get; init; } = null!;
    public string? LedgerAccountName { get; init; }
    public string? BankName { get; init; }
    public string? CashAccountName { get; init; }
    public decimal CurrentBalance { get; init; }
    public bool IsActive { get; init; }
}
