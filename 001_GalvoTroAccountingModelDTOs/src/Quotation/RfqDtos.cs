namespace GalvoTro.Accounting.Model.DTOs.Quotation;

/// <summary>
/// A line on a request for quotation.
/// </summary>
public sealed class RfqLineDto
{
    public int Id { get; set; }

    public int SortOrder { get; set; }

    public int ProductId { get; set; }

    /// <summary>
    /// The product name.
    /// </summary>
    public string? ProductName { get; set; }

    public string? Description { get; set; }

    public int? UomId { get; set; }

    public decimal Quantity { get; set; }

    /// <summary>
    /// What the buyer expects to pay.
    /// </summary>
    public decimal? TargetRate { get; set; }

    /// <summary>
    /// The quotation this line was awarded to.
    /// </summary>
    public int? AwardedQuotationId { get; set; }
}

/// <summary>
/// A vendor invited to quote on an RFQ, and how they answered.
/// </summary>
public sealed class RfqVendorDto
{
    public int VendorId { get; set; }

    public string? VendorName { get; set; }

    /// <summary>Invited by default.</summary>
    public string Status { get; set; } = "Invited";

    /// <summary>
    /// Null while the vendor is invited but has not quoted. QuotationNo and QuotationTotal follow
    /// it.
    /// </summary>
    public int? QuotationId { get; set; }

    /// <summary>The quotation number.</summary>
    public string? QuotationNo { get; set; }

    public decimal? QuotationTotal { get; set; }
}

/// <summary>
/// RfqComparisonResponse embeds this whole type, so fields added here also appear in the comparison
/// payload.
/// </summary>
public sealed class RfqResponse
{
    public int Id { get; set; }

    public string DocumentNo { get; set; } = string.Empty;

    public DateOnly DocumentDate { get; set; }

    /// <summary>
    /// When the purchase is needed by.
    /// </summary>
    public DateOnly? RequiredByDate { get; set; }

    public string? Title { get; set; }

    /// <summary>
    /// The workflow status, Draft by default.
    /// </summary>
    public string Status { get; set; } = "Draft";

    public string? Notes { get; set; }

    /// <summary>
    /// The note recorded with the award.
    /// </summary>
    public string? AwardNote { get; set; }

    /// <summary>
    /// DateTime rather than DateOnly, unlike the document dates, so the award keeps its time of
    /// day. Its Kind is not fixed by this type.
    /// </summary>
    public DateTime? AwardedOn { get; set; }

    public string? AwardedBy { get; set; }

    public List<RfqLineDto> Lines { get; set; } = [];

    /// <summary>
    /// Every vendor invited, with their quote where one has come in.
    /// </summary>
    public List<RfqVendorDto> Vendors { get; set; } = [];
}

/// <summary>
/// An RFQ as the register shows it.
/// </summary>
public sealed class RfqListItem
{
    public int Id { get; set; }

    public string DocumentNo { get; set; } = string.Empty;

    public DateOnly DocumentDate { get; set; }

    public DateOnly? RequiredByDate { get; set; }

    public string? Title { get; set; }

    public string Status { get; set; } = "Draft";

    /// <summary>
    /// The number of vendors invited, for the register.
    /// </summary>
    public int VendorCount { get; set; }

    /// <summary>
    /// The number of those who have quoted.
    /// </summary>
    public int QuotesReceived { get; set; }

    /// <summary>
    /// Counts RFQ lines. VendorCount and QuotesReceived count vendors.
    /// </summary>
    public int ItemCount { get; set; }
}

/// <summary>
/// An RFQ to be created or corrected.
/// </summary>
public sealed class SaveRfqRequest
{
    public string? DocumentNo { get; set; }

    public DateOnly DocumentDate { get; set; }

    public DateOnly? RequiredByDate { get; set; }

    public string? Title { get; set; }

    public string? Notes { get; set; }

    /// <summary>
    /// Reuses RfqLineDto, so Id and AwardedQuotationId can travel on a save even though an award is
    /// made through AwardRfqRequest.
    /// </summary>
    public List<RfqLineDto> Lines { get; set; } = [];

    /// <summary>
    /// The vendors being invited.
    /// </summary>
    public List<int> VendorIds { get; set; } = [];
}

/// <summary>
/// The weights the vendors are scored by.
/// </summary>
public sealed class ComparisonWeights
{
    /// <summary>
    /// Plain integers with no sum enforced. The company defaults 50, 20, 15 and 15 happen to total
    /// 100.
    /// </summary>
    public int Price { get; set; }

    public int Quality { get; set; }

    public int Delivery { get; set; }

    public int Terms { get; set; }
}

/// <summary>
/// One vendor's offer against a line of the RFQ, for the comparison grid.
/// </summary>
public sealed class ComparisonOffer
{
    public int VendorId { get; set; }

    /// <summary>
    /// Non-nullable, so an offer exists only where the vendor's quotation does.
    /// </summary>
    public int QuotationId { get; set; }

    /// <summary>The price the vendor quoted for the line, before any
    /// discount.</summary>
    public decimal QuotedRate { get; set; }

    /// <summary>A discount the vendor quoted against the line, where they
    /// did.</summary>
    public decimal? DiscountPercentage { get; set; }

    /// <summary>The rate after the discount.</summary>
    public decimal LandedRate { get; set; }

    /// <summary>
    /// The price score.
    /// </summary>
    public decimal PriceScore { get; set; }

    /// <summary>
    /// Whether this is the lowest landed rate offered on the line.
    /// </summary>
    public bool IsLowest { get; set; }

    /// <summary>
    /// Whether this is the recommended offer on this line.
    /// </summary>
    public bool IsRecommended { get; set; }

    /// <summary>
    /// How the rate moved against the vendor's last one, as a percentage,
    /// where there is one.
    /// </summary>
    public decimal? ChangeVsLastPct { get; set; }

    /// <summary>
    /// The price behaviour indicator, New by default.
    /// </summary>
    public string Indicator { get; set; } = "New";
}

/// <summary>
/// One line of the RFQ with every offer received against it.
/// </summary>
public sealed class ComparisonLine
{
    public int RfqLineId { get; set; }

    public int ProductId { get; set; }

    public string? ProductName { get; set; }

    public decimal Quantity { get; set; }

    /// <summary>
    /// What the buyer published as the target, where it did.
    /// </summary>
    public decimal? TargetRate { get; set; }

    /// <summary>
    /// The last rate paid for the item.
    /// </summary>
    public decimal? LastRate { get; set; }

    /// <summary>
    /// The average rate paid for the item.
    /// </summary>
    public decimal? AvgRate { get; set; }

    /// <summary>
    /// IsLowest and IsRecommended are per-offer flags. Nothing in this type limits either to a
    /// single offer.
    /// </summary>
    public List<ComparisonOffer> Offers { get; set; } = [];

    /// <summary>
    /// Holds a quotation id, while RecommendedVendorId holds a vendor id. Compare them through the
    /// VendorId and QuotationId pairs in Offers.
    /// </summary>
    public int? AwardedQuotationId { get; set; }

    /// <summary>
    /// The recommended vendor on this line, regardless of who was awarded
    /// it.
    /// </summary>
    public int? RecommendedVendorId { get; set; }
}

/// <summary>
/// One vendor's scored position across the RFQ.
/// </summary>
public sealed class ComparisonVendor
{
    public int VendorId { get; set; }

    public string? VendorName { get; set; }

    /// <summary>
    /// Null for an invited vendor who has not quoted. Such a vendor is still listed and ranked.
    /// </summary>
    public int? QuotationId { get; set; }

    public string? QuotationNo { get; set; }

    /// <summary>The total of the vendor's quote.</summary>
    public decimal QuotationTotal { get; set; }

    public int? DeliveryDays { get; set; }

    public int? PaymentTermDays { get; set; }

    /// <summary>How many of the lines they quoted.</summary>
    public int LinesQuoted { get; set; }

    /// <summary>
    /// Read with LinesQuoted, for example 3 of 5 lines covered.
    /// </summary>
    public int LinesRequested { get; set; }

    /// <summary>
    /// The price score.
    /// </summary>
    public decimal PriceScore { get; set; }

    public decimal QualityScore { get; set; }

    public decimal DeliveryScore { get; set; }

    public decimal TermsScore { get; set; }

    public decimal TotalScore { get; set; }

    /// <summary>
    /// Where the vendor stood across the whole RFQ.
    /// </summary>
    public int Rank { get; set; }

    /// <summary>
    /// The on-time and return figures behind the quality score, where the
    /// vendor has any purchase history.
    /// </summary>
    public decimal? HistoryOnTimePct { get; set; }

    /// <summary>
    /// Nullable like HistoryOnTimePct, for a vendor with no purchase history.
    /// </summary>
    public decimal? HistoryReturnPct { get; set; }

    /// <summary>
    /// Where the quality score came from, Neutral by default.
    /// </summary>
    public string QualitySource { get; set; } = "Neutral";

    /// <summary>
    /// The weights this vendor is scored against.
    /// </summary>
    public ComparisonWeights Weights { get; set; } = new();

    /// <summary>
    /// Whether those weights are overridden.
    /// </summary>
    public bool WeightsOverridden { get; set; }

    public string? Reason { get; set; }
}

public sealed class RfqComparisonResponse
{
    /// <summary>
    /// Never null on a new instance, because it starts as an empty RfqResponse.
    /// </summary>
    public RfqResponse Rfq { get; set; } = new();

    /// <summary>
    /// Every vendor invited, ranked.
    /// </summary>
    public List<ComparisonVendor> Vendors { get; set; } = [];

    public List<ComparisonLine> Lines { get; set; } = [];

    /// <summary>
    /// The single best vendor for the whole RFQ.
    /// </summary>
    public int? BestSingleVendorId { get; set; }

    /// <summary>
    /// What that single vendor charges.
    /// </summary>
    public decimal? BestSingleVendorTotal { get; set; }

    /// <summary>
    /// The total when the lines are split between vendors, and what it
    /// saves against the single best vendor.
    /// </summary>
    public decimal? SplitTotal { get; set; }

    /// <summary>
    /// Read against BestSingleVendorTotal. A single-vendor 10,000 and a split of 9,400 would show
    /// 600.
    /// </summary>
    public decimal? SplitSavings { get; set; }

    /// <summary>
    /// The recommendation, for the screen.
    /// </summary>
    public string? Recommendation { get; set; }
}

/// <summary>
/// One line of the RFQ and the vendor it is to be taken from.
/// </summary>
public sealed class AwardLineRequest
{
    public int RfqLineId { get; set; }

    /// <summary>
    /// A quotation id, not a vendor id. The vendor follows from the quotation.
    /// </summary>
    public int QuotationId { get; set; }
}

/// <summary>
/// The lines of an RFQ being awarded.
/// </summary>
public sealed class AwardRfqRequest
{
    /// <summary>
    /// Repeated RfqLineId entries are not rejected by this type.
    /// </summary>
    public List<AwardLineRequest> Awards { get; set; } = [];

    /// <summary>
    /// Whether a purchase order is raised for every vendor with an awarded
    /// line.
    /// </summary>
    public bool CreatePurchaseOrders { get; set; } = true;

    /// <summary>
    /// The note recorded with the award.
    /// </summary>
    public string? Note { get; set; }
}

public sealed class AwardRfqResult
{
    /// <summary>
    /// Two parallel lists. Nothing in the type ties the n-th id to the n-th number.
    /// </summary>
    public List<int> PurchaseOrderIds { get; set; } = [];

    /// <summary>
    /// The purchase orders it raised, by number.
    /// </summary>
    public List<string> PurchaseOrderNos { get; set; } = [];
}
