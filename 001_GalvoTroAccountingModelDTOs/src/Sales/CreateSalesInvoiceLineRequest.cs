/*
 * Immutable request record that carries one sales invoice line's product, quantity, pricing,
 * discount and tax values, set only through object initializers and compared by value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales
{
    // Record for creating line items
    public sealed record CreateSalesInvoiceLineRequest
    {
        public int SortOrder { get; init; }


        public int? SalesOrderLineId { get; init; }


        /// <summary>
        /// ProductId is a non-nullable int, so a line built without setting it carries 0 rather
        /// than null.
        /// </summary>
        public int ProductId { get; init; }


        public int? ProductVariantId { get; init; }


        public string? Description { get; init; }


        public string? BatchNo { get; init; }


        public string? SerialNo { get; init; }


        public int? HsnSacId { get; init; }


        public int? UomId { get; init; }


        public int? WarehouseId { get; init; }


        public decimal Quantity { get; init; }


        public decimal Rate { get; init; }


        /// <summary>
        /// GrossAmount, DiscountAmount, TaxableAmount, the tax amounts and NetAmount are stored as
        /// supplied; nothing in this record derives one from another or checks that they agree.
        /// </summary>
        public decimal GrossAmount { get; init; }


        public decimal? DiscountPercentage { get; init; }


        public string? DiscountSource { get; init; }


        public string? DiscountBreakdown { get; init; } = null;


        public int? DiscountPolicyId { get; init; } = null;


        public decimal DiscountAmount { get; init; }


        public decimal TaxableAmount { get; init; }


        public int? TaxCodeId { get; init; } = null;


        public decimal? TaxPercentage { get; init; }


        public decimal CgstRate { get; init; }


        public decimal CgstAmount { get; init; }


        public decimal SgstRate { get; init; }


        public decimal SgstAmount { get; init; }


        public decimal IgstRate { get; init; }


        public decimal IgstAmount { get; init; }


        public decimal CessRate { get; init; }


        public decimal CessAmount { get; init; }


        public decimal TotalTaxAmount { get; init; }


        public decimal NetAmount { get; init; }


        public string? TaxabilityType { get; init; }


        /// <summary>
        /// Lines default to active, so an initializer must set IsActive to false to create an
        /// inactive line.
        /// </summary>
        public bool IsActive { get; init; } = true;
    }
}
