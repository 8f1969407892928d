/*
 * Records carrying purchase invoice charge lines in and out: a full response, a slimmer list item,
 * and create and update requests with the same editable fields. The update request, unlike create,
 * also carries the RowVersion bytes that the full response exposes. Records are init-only, so
 * values are fixed once built.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/* ═══ Purchase/PurchaseInvoiceCharge ═══ */

/// <summary>Full charge detail response.</summary>
public sealed record PurchaseInvoiceChargeResponse
{
    public int Id { get; init; }
    public int PurchaseInvoiceId { get; init; }
    public int ChargeTypeId { get; init; }
    /// <summary>
    /// The default! initializer leaves this string null until set; the type does not promise a
    /// value.
    /// </summary>
    public string ChargeTypeName { get; init; } = default!;
    public string ChargeName { get; init; } = default!;
    public decimal ChargeAmount { get; init; }
    public bool IsTaxable { get; init; }
    public int? TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }
    /// <summary>
    /// Nothing in these records ties TaxAmount to IsTaxable or TaxCodeId; a zero or set amount is
    /// accepted either way.
    /// </summary>
    public decimal TaxAmount { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = default!;
}

/// <summary>List-item charge response.</summary>
public sealed record PurchaseInvoiceChargeListItem
{
    public int Id { get; init; }
    public string ChargeName { get; init; } = default!;
    public decimal ChargeAmount { get; init; }
    public decimal TaxAmount { get; init; }
    public bool IsActive { get; init; }
}

/// <summary>Create a charge line.</summary>
public sealed record CreatePurchaseInvoiceChargeRequest
{
    public int ChargeTypeId { get; init; }
    public string ChargeName { get; init; } = default!;
    public decimal ChargeAmount { get; init; }
    public bool IsTaxable { get; init; }
    public int? TaxCodeId { get; init; }
    /// <summary>
    /// This request carries no Id, PurchaseInvoiceId or RowVersion.
    /// </summary>
    public decimal TaxAmount { get; init; }
    public bool IsActive { get; init; }
}

/// <summary>Update a charge line.</summary>
public sealed record UpdatePurchaseInvoiceChargeRequest
{
    public int ChargeTypeId { get; init; }
    public string ChargeName { get; init; } = default!;
    public decimal ChargeAmount { get; init; }
    public bool IsTaxable { get; init; }
    public int? TaxCodeId { get; init; }
    public decimal TaxAmount { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = default!;
}
