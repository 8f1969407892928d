/*
 * Holds one immutable row describing a transfer between two named accounts, with date, amount and
 * state.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record FundTransferListItem
{
    public int Id { get; init; }
    public DateOnly TransferDate { get; init; }
    public string FromAccountName { get; init; }
    public string ToAccountName { get; init; }
    public decimal Amount { get; init; }
    public string? ReferenceNo { get; init; }
    /// <summary>
    /// Status is free text, kept apart from the IsActive flag.
    /// </summary>
    public string Status { get; init; }
    public bool IsActive { get; init; }
}
