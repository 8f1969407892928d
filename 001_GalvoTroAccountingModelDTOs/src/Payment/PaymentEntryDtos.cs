using System.Text.Json.Serialization;

namespace GalvoTro.Accounting.Model.DTOs.Payment;

/// <summary>
/// Create-payment input. The non-optional fields are required init-only
/// properties marked <c>[JsonRequired]</c>; the optional ones are plain
/// init-only properties. <see cref="IsActive"/> defaults to <c>true</c>.
/// </summary>
public sealed record CreatePaymentEntryRequest
{
    /// <summary>
    /// A missing property fails deserialization instead of defaulting to 0 or null. Only presence
    /// is checked, so 0, a negative amount or an empty string still pass.
    /// </summary>
    [JsonRequired] public required int VendorId { get; init; }
    [JsonRequired] public required decimal PaymentAmount { get; init; }
    [JsonRequired] public required DateOnly PaymentDate { get; init; }
    [JsonRequired] public required string PaymentMode { get; init; }
    [JsonRequired] public required string InstrumentNo { get; init; }

    public DateOnly? InstrumentDate { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// When the JSON leaves this out, the initializer keeps it true, so new payments start active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

/// <summary>
/// Update-payment input. Same fields as <see cref="CreatePaymentEntryRequest"/>
/// plus an optimistic-concurrency token in <see cref="RowVersion"/>.
/// </summary>
public sealed record UpdatePaymentEntryRequest
{
    [JsonRequired] public required int VendorId { get; init; }
    [JsonRequired] public required decimal PaymentAmount { get; init; }
    [JsonRequired] public required DateOnly PaymentDate { get; init; }
    [JsonRequired] public required string PaymentMode { get; init; }
    [JsonRequired] public required string InstrumentNo { get; init; }

    public DateOnly? InstrumentDate { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Unlike the create request, this has no initializer, so an update body that leaves it out
    /// sets it to false and deactivates the payment.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>Optimistic-concurrency token.</summary>
    public byte[]? RowVersion { get; init; }
}

/// <summary>
/// Projected list row for a payment entry.
/// </summary>
public sealed record PaymentEntryListItem
{
    [JsonRequired] public required int Id { get; init; }

    [JsonRequired] public required string VendorName { get; init; }

    [JsonRequired] public required decimal PaymentAmount { get; init; }

    [JsonRequired] public required DateOnly PaymentDate { get; init; }

    [JsonRequired] public required string PaymentMode { get; init; }

    [JsonRequired] public required bool IsActive { get; init; }
}
