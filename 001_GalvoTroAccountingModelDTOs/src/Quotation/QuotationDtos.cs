namespace GalvoTro.Accounting.Model.DTOs.Quotation;

/// <summary>
/// A quotation line, holding everything the printed quotation needs: the
/// product description, the quantity and rate, the discount worked out,
/// and the GST split into its CGST, SGST and IGST parts.
/// </summary>
public sealed class QuotationLineDto
{
    /// <summary>
    /// Zero on a new instance. This class does not mark a zero id as new.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Nothing here keeps SortOrder unique or gapless across a quotation's lines.
    /// </summary>
    public int SortOrder { get; set; }

    public int ProductId { get; set; }

    /// <summary>
    /// The product name, shown in the editor grid and on the printed
    /// quotation.
    /// </summary>
    public string? ProductName { get; set; }

    /// <summary>The variant when the line is for one size or type.</summary>
    public int? ProductVariantId { get; set; }

    /// <summary>
    /// What gets printed on the quotation for the line, which need not be
    /// the product's name.
    /// </summary>
    public string? Description { get; set; }

    public int? HsnSacId { get; set; }

    public int? UomId { get; set; }

    /// <summary>Where it will be dispatched from.</summary>
    public int? WarehouseId { get; set; }

    /// <summary>
    /// The RFQ line the quoted line was created from.
    /// </summary>
    public int? RfqLineId { get; set; }

    /// <summary>
    /// Decimal, so fractional quantities such as 2.5 are held exactly. Products with Rate carry no
    /// binary rounding error.
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>The unit rate.</summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// Quantity times rate, before any discount.
    /// </summary>
    public decimal GrossAmount { get; set; }

    /// <summary>The line discount as a percentage.</summary>
    public decimal? DiscountPercentage { get; set; }

    /// <summary>The amount of the line discount.</summary>
    public decimal DiscountAmount { get; set; }

    /// <summary>Where the discount came from.</summary>
    public string? DiscountSource { get; set; }

    /// <summary>How the discount broke down, as JSON.</summary>
    public string? DiscountBreakdown { get; set; }

    /// <summary>Which policy row gave the discount, where the source is
    /// Policy.</summary>
    public int? DiscountPolicyId { get; set; }

    /// <summary>
    /// The taxable value of the line.
    /// </summary>
    public decimal TaxableAmount { get; set; }

    public int? TaxCodeId { get; set; }

    /// <summary>
    /// Nullable, so a line with no rate chosen is kept apart from a zero-rated line.
    /// </summary>
    public decimal? TaxPercentage { get; set; }

    /// <summary>
    /// The tax parts are non-nullable and default to 0. An IGST-only line therefore carries zero
    /// CGST and SGST, not nulls.
    /// </summary>
    public decimal CgstAmount { get; set; }

    public decimal SgstAmount { get; set; }

    public decimal IgstAmount { get; set; }

    public decimal CessAmount { get; set; }

    public decimal TotalTaxAmount { get; set; }

    /// <summary>
    /// Stored as sent. Nothing in this class recomputes it from the amounts above, so whoever
    /// changes Quantity or Rate must refresh every derived figure.
    /// </summary>
    public decimal NetAmount { get; set; }
}

/// <summary>
/// One quotation, issued to a customer or received from a vendor.
/// </summary>
public sealed class QuotationResponse
{
    public int Id { get; set; }

    /// <summary><c>Sales</c> or <c>Purchase</c>.</summary>
    public string QuotationType { get; set; } = "Sales";

    /// <summary>
    /// Empty string rather than null on a new instance, so readers need no null check.
    /// </summary>
    public string DocumentNo { get; set; } = string.Empty;

    public DateOnly DocumentDate { get; set; }

    /// <summary>How long the quoted rates hold.</summary>
    public DateOnly? ValidUntil { get; set; }

    /// <summary>When <see cref="QuotationType"/> is Sales.</summary>
    public int? CustomerId { get; set; }

    /// <summary>When <see cref="QuotationType"/> is Purchase.</summary>
    public int? VendorId { get; set; }

    /// <summary>
    /// The customer or vendor the quotation is with, depending on its
    /// type.
    /// </summary>
    public string? PartyName { get; set; }

    /// <summary>The customer name when it is a sales quotation.</summary>
    public string? CustomerName => QuotationType == "Sales" ? PartyName : null;

    /// <summary>The vendor name when it is a purchase quotation.</summary>
    public string? VendorName => QuotationType == "Purchase" ? PartyName : null;

    /// <summary>The document status, the same as <see cref="Status"/>.
    /// </summary>
    public string DocumentStatus => Status;


    /// <summary>The RFQ the vendor quote answered.</summary>
    public int? RfqId { get; set; }

    public string? RfqNo { get; set; }

    /// <summary>The quotation this one revises.</summary>
    public int? ParentQuotationId { get; set; }

    /// <summary>
    /// Zero on a new instance, the same value a quotation with no revisions would carry.
    /// </summary>
    public int RevisionNo { get; set; }

    public string? ReferenceNo { get; set; }

    /// <summary>
    /// The payment term.
    /// </summary>
    public int? PaymentTermId { get; set; }

    /// <summary>
    /// The credit days of the payment term.
    /// </summary>
    public int? PaymentTermDays { get; set; }

    /// <summary>
    /// The days to deliver.
    /// </summary>
    public int? DeliveryDays { get; set; }

    /// <summary>
    /// The name of the sales person on the quotation.
    /// </summary>
    public string? SalesPersonName { get; set; }

    /// <summary>The sales person's user account, where there is one.
    /// </summary>
    public long? SalesPersonUserId { get; set; }

    /// <summary>The exchange rate of the quotation's currency.</summary>
    public decimal ExchangeRate { get; set; } = 1m;

    public decimal SubTotal { get; set; }

    public decimal DiscountAmount { get; set; }

    public decimal TaxableAmount { get; set; }

    public decimal TotalTaxAmount { get; set; }

    public decimal TotalCharges { get; set; }

    public decimal RoundOff { get; set; }

    /// <summary>
    /// Set from outside. Nothing in this class ties it to SubTotal, DiscountAmount, TotalTaxAmount,
    /// TotalCharges and RoundOff.
    /// </summary>
    public decimal GrandTotal { get; set; }

    /// <summary>The workflow status, Draft by default.</summary>
    public string Status { get; set; } = "Draft";

    /// <summary>Why it was rejected or lost.</summary>
    public string? LostReason { get; set; }

    /// <summary>When to follow the quotation up.</summary>
    public DateOnly? FollowUpDate { get; set; }

    /// <summary>The quality score of the vendor quote.</summary>
    public decimal? QualityScore { get; set; }

    /// <summary>What the quotation was converted into when accepted.
    /// </summary>
    public string? ConvertedToType { get; set; }

    /// <summary>
    /// Only meaningful together with ConvertedToType. The id alone does not say what kind of
    /// document it points to.
    /// </summary>
    public int? ConvertedToId { get; set; }

    public string? Notes { get; set; }

    public string? TermsAndConditions { get; set; }

    /// <summary>
    /// A stored flag. It is not worked out from ValidUntil here, so the two can disagree if only
    /// one is updated.
    /// </summary>
    public bool IsExpired { get; set; }

    /// <summary>
    /// Empty on a new instance. A JSON null in the payload would still overwrite it with null under
    /// System.Text.Json's defaults.
    /// </summary>
    public List<QuotationLineDto> Lines { get; set; } = [];

    /// <summary>
    /// The concurrency stamp, which the update call has to echo back so a
    /// quotation saved from two screens at once is caught.
    /// </summary>
    public byte[] RowVersion { get; set; } = null!;
}

/// <summary>
/// A quotation as the enquiry list shows it.
/// </summary>
public sealed class QuotationListItem
{
    public int Id { get; set; }

    public string DocumentNo { get; set; } = string.Empty;

    public DateOnly DocumentDate { get; set; }

    public DateOnly? ValidUntil { get; set; }

    /// <summary>
    /// The customer or vendor the quotation is with, depending on its
    /// type.
    /// </summary>
    public string? PartyName { get; set; }

    /// <summary>The party name, under the name the sales list reads.
    /// </summary>
    public string? CustomerName => PartyName;

    /// <summary>The party name, under the name the purchase list reads.
    /// </summary>
    public string? VendorName => PartyName;

    /// <summary>The document status, the same as <see cref="Status"/>.
    /// </summary>
    public string DocumentStatus => Status;

    /// <summary>The customer's own reference.</summary>
    public string? ReferenceNo { get; set; }

    /// <summary>The RFQ the vendor quote answered.</summary>
    public string? RfqNo { get; set; }

    /// <summary>
    /// System.Text.Json also writes the get-only DocumentStatus from this value. CustomerName and
    /// VendorName likewise always repeat PartyName, whatever the quotation's type.
    /// </summary>
    public string Status { get; set; } = "Draft";

    public int RevisionNo { get; set; }

    public decimal GrandTotal { get; set; }

    public DateOnly? FollowUpDate { get; set; }
}

/// <summary>
/// A quotation to be created or corrected.
/// </summary>
public sealed class SaveQuotationRequest
{
    /// <summary>
    /// Nullable here though the response always carries a number. This request does not require
    /// one.
    /// </summary>
    public string? DocumentNo { get; set; }

    /// <summary>Sales by default.</summary>
    public string QuotationType { get; set; } = "Sales";

    public DateOnly DocumentDate { get; set; }

    public DateOnly? ValidUntil { get; set; }

    /// <summary>
    /// The customer the quotation is with, set when the quotation is a
    /// sales quotation.
    /// </summary>
    public int? CustomerId { get; set; }

    /// <summary>The vendor, set when the quotation is a purchase
    /// quotation.</summary>
    public int? VendorId { get; set; }

    public int? RfqId { get; set; }

    public string? ReferenceNo { get; set; }

    /// <summary>
    /// The payment term.
    /// </summary>
    public int? PaymentTermId { get; set; }

    /// <summary>
    /// The credit days of the payment term.
    /// </summary>
    public int? PaymentTermDays { get; set; }

    /// <summary>
    /// The days to deliver.
    /// </summary>
    public int? DeliveryDays { get; set; }

    public string? SalesPersonName { get; set; }

    public long? SalesPersonUserId { get; set; }

    /// <summary>
    /// Defaults to 1 when the payload omits it. A value of 0 is not rejected by this type.
    /// </summary>
    public decimal ExchangeRate { get; set; } = 1m;

    /// <summary>
    /// The totals arrive as the client worked them out. They are not recomputed from Lines in this
    /// class.
    /// </summary>
    public decimal SubTotal { get; set; }

    public decimal DiscountAmount { get; set; }

    public decimal TaxableAmount { get; set; }

    public decimal TotalTaxAmount { get; set; }

    public decimal TotalCharges { get; set; }

    public decimal RoundOff { get; set; }

    public decimal GrandTotal { get; set; }

    public decimal? QualityScore { get; set; }

    public DateOnly? FollowUpDate { get; set; }

    public string? Notes { get; set; }

    public string? TermsAndConditions { get; set; }

    /// <summary>
    /// Lines carry their own Id and RfqLineId. The same line type serves both reading and saving.
    /// </summary>
    public List<QuotationLineDto> Lines { get; set; } = [];
}

/// <summary>
/// A request to move a quotation along its workflow.
/// </summary>
public sealed class QuotationStatusRequest
{
    /// <summary>The status to move to.</summary>
    public string Status { get; set; } = string.Empty;

    /// <summary>Why it was rejected or lost.</summary>
    public string? Reason { get; set; }

    /// <summary>When to follow the quotation up.</summary>
    public DateOnly? FollowUpDate { get; set; }
}

/// <summary>
/// The record of what an accepted quotation was converted into.
/// </summary>
public sealed class MarkConvertedRequest
{
    /// <summary>What it was converted into.</summary>
    public string DocumentType { get; set; } = string.Empty;

    /// <summary>
    /// Read together with DocumentType. The id alone does not identify the document kind.
    /// </summary>
    public int DocumentId { get; set; }
}

/// <summary>
/// The products to ask for the price context of, optionally for one
/// vendor.
/// </summary>
public sealed class PriceContextRequest
{
    /// <summary>
    /// An empty list or repeated ids are not rejected by this type.
    /// </summary>
    public List<int> ProductIds { get; set; } = [];

    /// <summary>The vendor to take the history from, where set.</summary>
    public int? VendorId { get; set; }
}

/// <summary>
/// One purchase or sales line, for a price to be traced through time.
/// </summary>
public sealed class PricePoint
{
    public DateOnly Date { get; set; }

    public decimal Rate { get; set; }

    /// <summary>The document the rate was taken from.</summary>
    public string? DocumentNo { get; set; }
}

/// <summary>
/// The price context of one product.
/// </summary>
public sealed class ProductPriceContext
{
    public int ProductId { get; set; }

    /// <summary>
    /// Nullable, so a product with no matching history can report null rather than a misleading 0.
    /// </summary>
    public decimal? LastRate { get; set; }

    public DateOnly? LastDate { get; set; }

    public decimal? AvgRate6M { get; set; }

    public decimal? MinRate12M { get; set; }

    public decimal? MaxRate12M { get; set; }

    /// <summary>
    /// A plain count, 0 when nothing was found, unlike the nullable rates above.
    /// </summary>
    public int Purchases { get; set; }

    /// <summary>The rate history.</summary>
    public List<PricePoint> History { get; set; } = [];
}

/// <summary>
/// AlertPct is a whole percentage, in line with the settings default of 5m. A rate of 105 against
/// 100 is then 5 percent above.
/// </summary>
public sealed class PriceContextResponse
{
    public List<ProductPriceContext> Items { get; set; } = [];

    /// <summary>The price alert percentage.</summary>
    public decimal AlertPct { get; set; }
}
