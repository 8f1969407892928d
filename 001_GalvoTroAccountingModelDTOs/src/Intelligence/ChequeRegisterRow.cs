/*
 * Holds one cheque's register data as an immutable record; two rows with equal property values
 * compare equal.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// One cheque instrument on one row of the Cheque Register.
/// </summary>
public sealed record ChequeRegisterRow
{
    public int Id { get; init; }

    public DateOnly Date { get; init; }

    /// <summary>
    /// These non-nullable strings start as null!, so they hold null unless whoever builds the row
    /// sets them.
    /// </summary>
    public string DocumentNo { get; init; } = null!;

    public string Direction { get; init; } = null!;

    public string? Party { get; init; }

    public string? ChequeNo { get; init; }

    public DateOnly? ChequeDate { get; init; }

    public decimal Amount { get; init; }

    public string Status { get; init; } = null!;

    public DateOnly? ClearedOn { get; init; }

    public int DaysPending { get; init; }

    public string? BounceReason { get; init; }
}
