/*
 * Immutable record describing one allocation of a payment: its type and amount, plus an optional
 * target document given by type and id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record PaymentAllocationResponse
{
    public int Id { get; init; }
    public int PaymentId { get; init; }
    public string AllocationType { get; init; } = null!;
    public decimal AllocationAmount { get; init; }
    public string? TargetDocumentType { get; init; }
    public int? TargetDocumentId { get; init; }
    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = null!;
}
