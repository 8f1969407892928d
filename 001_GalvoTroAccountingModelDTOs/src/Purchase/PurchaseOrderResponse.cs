/*
 * Carries a purchase order header, its totals and its lines as an immutable record whose
 * properties can be set only during object initialization.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseOrderResponse
{
    public int Id { get; init; }

    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    /// <summary>
    /// Each optional id has a nullable name beside it, and nothing in the record ties the two, so
    /// either one can be null on its own.
    /// </summary>
    public string? BranchName { get; init; }

    public int? FinancialYearId { get; init; }

    public string DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }

    public int VendorId { get; init; }
    public string VendorName { get; init; }
    public int? VendorAddressId { get; init; }

    public int? CurrencyId { get; init; }
    public string? CurrencyName { get; init; }
    /// <summary>
    /// Unlike CurrencyId, this is not nullable, so it reads 0 when not set.
    /// </summary>
    public decimal ExchangeRate { get; init; }

    public int? PaymentTermId { get; init; }
    public string? PaymentTermName { get; init; }

    public string? ReferenceNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public DateOnly? ExpectedDeliveryDate { get; init; }

    public decimal SubTotal { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal TotalCharges { get; init; }
    public decimal RoundOff { get; init; }
    public decimal GrandTotal { get; init; }
    public string? AmountInWords { get; init; }

    public string? DocumentStatus { get; init; }
    public string? WorkflowStatus { get; init; }
    public string? ApprovalStatus { get; init; }

    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }

    /// <summary>
    /// The record's generated equality compares this list by reference, not element by element.
    /// </summary>
    public IReadOnlyList<PurchaseOrderLineResponse> Lines { get; init; }

    public bool IsActive { get; init; }
    public string? Remarks { get; init; }

    /// <summary>
    /// Also compared by reference, so separate arrays with equal bytes make two records unequal.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
