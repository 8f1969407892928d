/*
 * Immutable record returned for one vendor payment entry, with amount, date, mode, optional
 * instrument details and an active flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record PaymentEntryResponse
{
    public int Id { get; init; }

    public int PaymentId { get; init; }

    public int VendorId { get; init; }

    public string VendorName { get; init; } = null!;

    public decimal PaymentAmount { get; init; }

    public DateOnly PaymentDate { get; init; }

    public string PaymentMode { get; init; } = null!;

    public string? InstrumentNo { get; init; }

    public DateOnly? InstrumentDate { get; init; }

    public string? Remarks { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Record equality compares this byte array by reference, not by its contents.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
