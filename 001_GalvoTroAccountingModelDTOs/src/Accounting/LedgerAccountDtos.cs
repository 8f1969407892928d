/*
 * Two immutable records describe a ledger account: a read shape that pairs each foreign id with a
 * display name, audit fields and a row version, and a smaller create shape that carries only the
 * ids and flags a caller supplies.
 */
namespace GalvoTro.Accounting.Model.DTOs.Accounting;

/// <summary>
/// Non-nullable strings default to an empty string, so a response built without them still holds no
/// null values.
/// </summary>
public sealed record LedgerAccountResponse
{
    public int Id { get; init; }
    public string AccountCode { get; init; } = string.Empty;
    public string AccountName { get; init; } = string.Empty;

    public int AccountGroupId { get; init; }
    public string? AccountGroupName { get; init; }

    public string AccountType { get; init; } = string.Empty;

    public int? CurrencyId { get; init; }
    public string? CurrencyName { get; init; }

    public bool IsBankAccount { get; init; }
    public bool IsCashAccount { get; init; }
    public bool IsControlAccount { get; init; }
    public bool IsSystemAccount { get; init; }

    public int? CostCenterId { get; init; }
    public string? CostCenterName { get; init; }

    public int? ProfitCenterId { get; init; }
    public string? ProfitCenterName { get; init; }

    public string? Description { get; init; }
    public string? Remarks { get; init; }

    public string? SourceSystem { get; init; }
    public string? ExternalRefNo { get; init; }

    public bool IsActive { get; init; }

    public DateTime CreatedOn { get; init; }
    public string CreatedBy { get; init; } = string.Empty;
    public DateTime? ModifiedOn { get; init; }
    public string? ModifiedBy { get; init; }

    /// <summary>
    /// Defaults to an empty array rather than null when no version is assigned.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

/// <summary>
/// Required members must be set in every object initializer or the code does not compile. This
/// shape has no Id, audit fields, IsSystemAccount, IsActive or display names.
/// </summary>
public sealed record CreateLedgerAccountRequest
{
    public required string AccountCode { get; init; }
    public required string AccountName { get; init; }
    public required int AccountGroupId { get; init; }
    public required string AccountType { get; init; }

    public int? CurrencyId { get; init; }
    public bool IsBankAccount { get; init; }
    public bool IsCashAccount { get; init; }
    public bool IsControlAccount { get; init; }

    public int? CostCenterId { get; init; }
    public int? ProfitCenterId { get; init; }

    public string? Description { get; init; }
    public string? Remarks { get; init; }

    public string? SourceSystem { get; init; }
    public string? ExternalRefNo { get; init; }
}
