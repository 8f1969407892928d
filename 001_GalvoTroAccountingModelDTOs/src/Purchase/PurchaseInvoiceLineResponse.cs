namespace GalvoTro.Accounting.Model.DTOs.Purchase
{
    /// <summary>
    /// Immutable response shape for one purchase invoice line: every property is init-only, so a
    /// changed line is produced with a `with` expression rather than by assignment. Because it is a
    /// record, equality compares property values, but RowVersion is a byte array and compares by
    /// reference, so two responses carrying identical version bytes are unequal unless they share
    /// the same array. ProductName, TaxabilityType and RowVersion are declared non-nullable yet
    /// start as null through `null!`, so whatever builds this record has to assign all three or
    /// consumers will meet a null where the type promises none. System.Text.Json writes RowVersion
    /// as a base64 string, and a caller sending it back for a concurrency check must return that
    /// same value unchanged. The nullable ids, rates and text fields carry null when the line has
    /// no such link or detail, while the decimal amounts and the two flags default to zero and
    /// false when not set.
    /// </summary>
    public sealed record PurchaseInvoiceLineResponse
    {
        /// <summary>
        /// Gets or sets the id value.
        /// </summary>
        public int Id { get; init; }
        /// <summary>
        /// Gets or sets the purchase invoice id value.
        /// </summary>
        public int PurchaseInvoiceId { get; init; }
        /// <summary>
        /// Gets or sets the sort order value.
        /// </summary>
        public int SortOrder { get; init; }
        /// <summary>
        /// Gets or sets the purchase order line id value.
        /// </summary>
        public int? PurchaseOrderLineId { get; init; }
        /// <summary>
        /// Gets or sets the product id value.
        /// </summary>
        public int ProductId { get; init; }
        /// <summary>
        /// Gets or sets the product name value.
        /// </summary>
        public string ProductName { get; init; } = null!;
        /// <summary>
        /// Gets or sets the product variant id value.
        /// </summary>
        public int? ProductVariantId { get; init; }
        /// <summary>
        /// Gets or sets the description value.
        /// </summary>
        public string? Description { get; init; }
        /// <summary>
        /// Gets or sets the hsn sac id value.
        /// </summary>
        public int? HsnSacId { get; init; }
        /// <summary>
        /// Gets or sets the hsn sac code value.
        /// </summary>
        public string? HsnSacCode { get; init; }
        /// <summary>
        /// Gets or sets the uom id value.
        /// </summary>
        public int? UomId { get; init; }
        /// <summary>
        /// Gets or sets the warehouse id value.
        /// </summary>
        public int? WarehouseId { get; init; }
        /// <summary>
        /// Gets or sets the quantity value.
        /// </summary>
        public decimal Quantity { get; init; }
        /// <summary>
        /// Gets or sets the rate value.
        /// </summary>
        public decimal Rate { get; init; }
        /// <summary>
        /// Gets or sets the gross amount value.
        /// </summary>
        public decimal GrossAmount { get; init; }
        /// <summary>
        /// Gets or sets the discount percentage value.
        /// </summary>
        public decimal? DiscountPercentage { get; init; }
        /// <summary>
        /// Gets or sets the discount source value.
        /// </summary>
        public string? DiscountSource { get; init; }
        /// <summary>
        /// Gets or sets the discount breakdown value.
        /// </summary>
        public string? DiscountBreakdown { get; init; }
        /// <summary>
        /// Gets or sets the discount policy id value.
        /// </summary>
        public int? DiscountPolicyId { get; init; }
        /// <summary>
        /// Gets or sets the discount amount value.
        /// </summary>
        public decimal DiscountAmount { get; init; }
        /// <summary>
        /// Gets or sets the taxable amount value.
        /// </summary>
        public decimal TaxableAmount { get; init; }
        /// <summary>
        /// Gets or sets the tax code id value.
        /// </summary>
        public int? TaxCodeId { get; init; }
        /// <summary>
        /// Gets or sets the tax code name value.
        /// </summary>
        public string? TaxCodeName { get; init; }
        /// <summary>
        /// Gets or sets the tax percentage value.
        /// </summary>
        public decimal? TaxPercentage { get; init; }
        /// <summary>
        /// Gets or sets the cgst rate value.
        /// </summary>
        public decimal CgstRate { get; init; }
        /// <summary>
        /// Gets or sets the cgst amount value.
        /// </summary>
        public decimal CgstAmount { get; init; }
        /// <summary>
        /// Gets or sets the sgst rate value.
        /// </summary>
        public decimal SgstRate { get; init; }
        /// <summary>
        /// Gets or sets the sgst amount value.
        /// </summary>
        public decimal SgstAmount { get; init; }
        /// <summary>
        /// Gets or sets the igst rate value.
        /// </summary>
        public decimal IgstRate { get; init; }
        /// <summary>
        /// Gets or sets the igst amount value.
        /// </summary>
        public decimal IgstAmount { get; init; }
        /// <summary>
        /// Gets or sets the cess rate value.
        /// </summary>
        public decimal CessRate { get; init; }
        /// <summary>
        /// Gets or sets the cess amount value.
        /// </summary>
        public decimal CessAmount { get; init; }
        /// <summary>
        /// Gets or sets the total tax amount value.
        /// </summary>
        public decimal TotalTaxAmount { get; init; }
        /// <summary>
        /// Gets or sets the net amount value.
        /// </summary>
        public decimal NetAmount { get; init; }
        /// <summary>
        /// Gets or sets the is itc eligible value.
        /// </summary>
        public bool IsItcEligible { get; init; }
        /// <summary>
        /// Gets or sets the taxability type value.
        /// </summary>
        public string TaxabilityType { get; init; } = null!;
        /// <summary>
        /// Gets or sets the batch no value.
        /// </summary>
        public string? BatchNo { get; init; }
        /// <summary>
        /// Gets or sets the serial no value.
        /// </summary>
        public string? SerialNo { get; init; }
        /// <summary>
        /// Gets or sets the is active value.
        /// </summary>
        public bool IsActive { get; init; }
        /// <summary>
        /// Gets or sets the row version value.
        /// </summary>
        public byte[] RowVersion { get; init; } = null!;
    }
}
