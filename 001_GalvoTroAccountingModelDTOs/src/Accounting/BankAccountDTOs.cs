/*
 * Defines records for bank account data: one shape returned on reads and two request shapes, for
 * creating and for updating an account, with the account number and bank name required in both.
 */
namespace GalvoTro.Accounting.Model.DTOs.Accounting;

public sealed record BankAccountResponse
{
    public int Id { get; init; }
    public int LedgerAccountId { get; init; }
    public string LedgerAccountName { get; init; }
    public string BankName { get; init; }
    public string AccountNumber { get; init; }
    public string? AccountHolderName { get; init; }
    public string? IfscCode { get; init; }
    public string? BranchName { get; init; }
    public string? AccountType { get; init; }
    public string? SwiftCode { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The audit fields come in pairs: creation values are always present, while modification
    /// values stay null until an edit is recorded.
    /// </summary>
    public DateTime CreatedOn { get; init; }
    public string CreatedBy { get; init; }
    public DateTime? ModifiedOn { get; init; }
    public string? ModifiedBy { get; init; }

    /// <summary>
    /// Unlike the other members, this uses set rather than init, so it can be assigned after the
    /// object is built.
    /// </summary>
    public int CompanyId { get; set; }
};

/// <summary>
/// Create a new bank account.
/// </summary>
public sealed record CreateBankAccountRequest
{
    /// <summary>
    /// The ledger link is fixed at creation: the update request has no such member, so it cannot
    /// move an account to another ledger.
    /// </summary>
    public required int LedgerAccountId { get; init; }

    public required string BankName { get; init; }
    public required string AccountNumber { get; init; }
    public string? AccountHolderName { get; init; }
    public string? IfscCode { get; init; }
    public string? BranchName { get; init; }
    public string? AccountType { get; init; }
    public string? SwiftCode { get; init; }
};

/// <summary>
/// Update an existing bank account.
/// </summary>
public sealed record UpdateBankAccountRequest
{
    public required string BankName { get; init; }
    public required string AccountNumber { get; init; }
    public string? AccountHolderName { get; init; }
    public string? IfscCode { get; init; }
    public string? BranchName { get; init; }
    public string? AccountType { get; init; }
    public string? SwiftCode { get; init; }

    /// <summary>
    /// RowVersion for optimistic concurrency.
    /// </summary>
    public required byte[] RowVersion { get; init; }
};
