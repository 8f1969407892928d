namespace GalvoTro.Accounting.Model.DTOs.Accounting;

/// <summary>
/// Request payload for updating an existing ledger account.
/// </summary>
public sealed record UpdateLedgerAccountRequest
{
    /// <summary>
    /// Gets the ledger account name.
    /// </summary>
    public required string AccountName { get; init; }

    /// <summary>
    /// Gets the account group identifier.
    /// </summary>
    public required int AccountGroupId { get; init; }

    /// <summary>
    /// Gets the account type.
    /// </summary>
    public required string AccountType { get; init; }

    /// <summary>
    /// Gets the optional currency identifier.
    /// </summary>
    public int? CurrencyId { get; init; }

    /// <summary>
    /// Gets a value indicating whether the ledger account is a bank account.
    /// </summary>
    public bool IsBankAccount { get; init; }

    /// <summary>
    /// Gets a value indicating whether the ledger account is a cash account.
    /// </summary>
    public bool IsCashAccount { get; init; }

    /// <summary>
    /// Gets a value indicating whether the ledger account is a control account.
    /// </summary>
    public bool IsControlAccount { get; init; }

    /// <summary>
    /// Gets the optional cost center identifier.
    /// </summary>
    public int? CostCenterId { get; init; }

    /// <summary>
    /// Gets the optional profit center identifier.
    /// </summary>
    public int? ProfitCenterId { get; init; }

    /// <summary>
    /// Gets the optional description.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Gets the optional remarks.
    /// </summary>
    public string? Remarks { get; init; }

    /// <summary>
    /// Gets the optional source system name.
    /// </summary>
    public string? SourceSystem { get; init; }

    /// <summary>
    /// Gets the optional external reference number.
    /// </summary>
    public string? ExternalRefNo { get; init; }

    /// <summary>
    /// Gets the concurrency token.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}
