/*
 * Plain records carry a sales invoice charge between layers: a full response with the type and tax
 * code names filled in, create and update requests, and a slimmer list item, with no logic or
 * validation of their own.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesInvoiceChargeResponse
{
    public int Id { get; init; }

    public int SalesInvoiceId { get; init; }

    public int ChargeTypeId { get; init; }
    public string? ChargeTypeName { get; init; }

    /// <summary>
    /// The null! initializer only silences nullable warnings; nothing here ensures a value is set.
    /// </summary>
    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public bool IsTaxable { get; init; }

    public int? TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }

    public decimal TaxAmount { get; init; }

    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = null!;
}

public sealed record CreateSalesInvoiceChargeRequest
{
    public int ChargeTypeId { get; init; }

    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public bool IsTaxable { get; init; }

    public int? TaxCodeId { get; init; }

    /// <summary>
    /// The caller supplies the tax amount; nothing here derives it from ChargeAmount, IsTaxable or
    /// TaxCodeId.
    /// </summary>
    public decimal TaxAmount { get; init; }

    /// <summary>
    /// An omitted value here means true, but in the update request it means false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateSalesInvoiceChargeRequest
{
    public int ChargeTypeId { get; init; }

    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public bool IsTaxable { get; init; }

    public int? TaxCodeId { get; init; }

    public decimal TaxAmount { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Only the update request carries this field; the create request has none.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}

/// <summary>
/// The list item leaves out the type, tax code and RowVersion fields.
/// </summary>
public sealed record SalesInvoiceChargeListItem
{
    public int Id { get; init; }

    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public decimal TaxAmount { get; init; }

    public bool IsActive { get; init; }
}
