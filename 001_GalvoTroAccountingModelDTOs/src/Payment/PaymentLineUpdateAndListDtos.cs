namespace GalvoTro.Accounting.Model.DTOs.Payment;

/// <summary>
/// Partial update — service layer merges provided non-null values onto the
/// existing runtime entity. <see cref="LedgerAccountId"/> is the only field
/// that's nullable: explicit null means "don't change".
/// </summary>
public sealed record UpdatePaymentLineRequest
{
    /// <summary>FK accounting.LedgerAccount (bank or cash, tenant child). Null = no change.</summary>
    public int? LedgerAccountId { get; init; }

    /// <summary>Default 0; service rejects non-positive values.</summary>
    public decimal Amount { get; init; }

    /// <summary>
    /// No initializer, so an omitted Description arrives as null rather than empty.
    /// </summary>
    public string Description { get; init; }

    /// <summary>
    /// Not nullable, so every request carries a value; an omitted IsActive arrives as false.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>SQL timestamp for optimistic concurrency. Must be captured from a prior read.</summary>
    public byte[] RowVersion { get; init; }
}

/// <summary>Lookup row joined with LedgerAccount.Name.</summary>
public sealed record PaymentLineListItem
{
    public int Id { get; init; }

    /// <summary>Joined name of the attached bank/cash register.</summary>
    public string LedgerAccountName { get; init; }

    public decimal Amount { get; init; }
    public string Description { get; init; }
    public bool IsActive { get; init; }
}
