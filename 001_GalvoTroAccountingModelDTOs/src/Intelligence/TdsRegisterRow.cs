/*
 * Holds one TDS register row as an immutable record with init-only properties; two rows with equal
 * property values compare equal.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// One TDS deduction row feeding Reporting Intelligence's TDS Register.
/// </summary>
public sealed record TdsRegisterRow
{
    public int? Id { get; init; }

    public System.DateOnly? Date { get; init; }

    public string? Section { get; init; }

    public string? Party { get; init; }

    public string? Pan { get; init; }

    /// <summary>
    /// Counts and amounts are value types, so any left unset reads as zero rather than null, unlike
    /// Rate and the other nullable fields.
    /// </summary>
    public int Entries { get; init; }

    public decimal BaseAmount { get; init; }

    public decimal? Rate { get; init; }

    public decimal TdsAmount { get; init; }

    public decimal Deposited { get; init; }

    public decimal Pending { get; init; }

    public string? Status { get; init; }

    public string? ChallanNo { get; init; }

    public System.DateOnly? ChallanDate { get; init; }

    public System.DateOnly? DueDate { get; init; }

    public int DaysOverdue { get; init; }

    public decimal InterestEstimate { get; init; }

    public string? Quarter { get; init; }

    public string? Reference { get; init; }
}
