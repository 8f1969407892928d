/*
 * Defines immutable, init-only records for point-of-sale data: options that match a barcode or
 * pack, counter customers, and a bill-creation request. CreatePosBillRequest nests lists of
 * PosBillLineRequest and PosPaymentRequest. Nullable fields let a caller leave a value unset
 * instead of sending zero.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>Barcode / quick-pack option for POS billing.</summary>
public sealed record PosSaleOption
{
    public int? VariantId { get; init; }
    public int? PackId { get; init; }
    public string Name { get; init; } = "";
    public string? Barcode { get; init; }
    /// <summary>
    /// Defaults to 1 when an object initializer omits it.
    /// </summary>
    public decimal Factor { get; init; } = 1m;
    public decimal? Rate { get; init; }
}

/// <summary>End customer at counter.</summary>
public sealed record PosCustomerDto
{
    public int Id { get; init; }
    public string Name { get; init; } = "";
    public string? Phone { get; init; }
    public bool IsWalkIn { get; init; }
}

/// <summary>Single bill line from POS to the PostBill API.</summary>
public sealed record PosBillLineRequest
{
    public int? ProductId { get; init; }
    public string? Barcode { get; init; }
    public int? VariantId { get; init; }
    public int? PackId { get; init; }
    /// <summary>
    /// Defaults to 1, so a line built with only a barcode or product id carries a quantity of 1.
    /// </summary>
    public decimal Quantity { get; init; } = 1m;
    public decimal? Rate { get; init; }
    public decimal? DiscountPercent { get; init; }
    public decimal? DiscountAmount { get; init; }
}

/// <summary>Tender payment at POS.</summary>
public sealed record PosPaymentRequest
{
    /// <summary>
    /// Defaults to "Cash" when the initializer gives no mode.
    /// </summary>
    public string Mode { get; init; } = "Cash";
    public decimal Amount { get; init; }
    public string? ReferenceNo { get; init; }
    public int? UpiCollectionId { get; init; }
}

/// <summary>Create retail POS bill.</summary>
public sealed record CreatePosBillRequest
{
    public int? SessionId { get; init; }
    public string? ClientRequestId { get; init; }
    public bool FromOfflineQueue { get; init; }
    public int? CustomerId { get; init; }
    /// <summary>
    /// Defaults to an empty array, so a request built without Lines has zero lines rather than
    /// null.
    /// </summary>
    public IReadOnlyList<PosBillLineRequest> Lines { get; init; } = Array.Empty<PosBillLineRequest>();
    public decimal? BillDiscountAmount { get; init; }
    public decimal? BillDiscountPercent { get; init; }
    /// <summary>
    /// Likewise defaults to an empty array when no payments are supplied.
    /// </summary>
    public IReadOnlyList<PosPaymentRequest> Payments { get; init; } = Array.Empty<PosPaymentRequest>();
    public int? HeldBillId { get; init; }
    public string? Notes { get; init; }
}
