/*
 * Holds the input for creating one purchase order line as an immutable record whose init-only
 * properties are set once in an object initializer. It carries amounts that are already worked out
 * (gross, discount, taxable, taxes, net) and does no calculation or checking itself.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase
{
    // ─── Create Line ───────────────────────────────────────────────────────────

    public sealed record CreatePurchaseOrderLineRequest
    {
        public int SortOrder { get; init; }

        // Item
        public int ProductId { get; init; }
        /// <summary>
        /// The optional links default to null when omitted, while ProductId defaults to 0.
        /// </summary>
        public int? ProductVariantId { get; init; }
        /// <summary>
        /// The null! initializer only silences the nullable warning, so the value stays null unless
        /// the initializer sets it.
        /// </summary>
        public string Description { get; init; } = null!;
        public int? HsnSacId { get; init; }
        public int? UomId { get; init; }
        public int? WarehouseId { get; init; }

        // Quantity & Rate
        public decimal Quantity { get; init; }
        public decimal Rate { get; init; }

        // Gross Amount (before discount, after quantity × rate)
        public decimal GrossAmount { get; init; }

        // Discount
        public decimal? DiscountPercentage { get; init; }
        public string? DiscountSource { get; init; }
        public string? DiscountBreakdown { get; init; }
        public int? DiscountPolicyId { get; init; }

        /// <summary>
        /// DiscountAmount is not nullable, so it is 0 when left unset even if the percentage is
        /// null.
        /// </summary>
        public decimal DiscountAmount { get; init; }

        // Taxable Amount (after discount)
        public decimal TaxableAmount { get; init; }

        // Taxes
        public int? TaxCodeId { get; init; }
        public decimal? TaxPercentage { get; init; }
        /// <summary>
        /// Each tax share is stored separately, and nothing here ties them to TotalTaxAmount.
        /// </summary>
        public decimal CgstAmount { get; init; }
        public decimal SgstAmount { get; init; }
        public decimal IgstAmount { get; init; }
        public decimal CessAmount { get; init; }
        public decimal TotalTaxAmount { get; init; }

        // Net Amount
        public decimal NetAmount { get; init; }

        // Metadata
        public bool IsActive { get; init; }
    }

}
