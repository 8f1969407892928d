/*
 * Carry a held POS bill: the request holds the client's serialised cart with its item count and
 * estimated total, and the returned record adds an id and creation details.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>Save a bill on hold (cart state serialised by client).</summary>
public sealed record SaveHeldBillRequest
{
    public string? Label { get; init; }
    public int? CustomerId { get; init; }
    /// <summary>
    /// Defaults to an empty string when not set.
    /// </summary>
    public string CartJson { get; init; } = "";
    public int ItemCount { get; init; }
    public decimal EstimatedTotal { get; init; }
}

public sealed record PosHeldBillDto
{
    public int Id { get; init; }
    public string Label { get; init; }
    public int? CustomerId { get; init; }
    public int ItemCount { get; init; }
    public decimal EstimatedTotal { get; init; }
    public DateTime CreatedOn { get; init; }
    public string CreatedBy { get; init; }
    public string CartJson { get; init; }
}
