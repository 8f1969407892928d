/*
 * Immutable, value-compared request carrying the fields for creating a vendor; every property is
 * init-only and, apart from LegalName and the three flags, optional.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor
{
    public sealed record CreateVendorRequest
    {
        public int? BranchId { get; init; }
        public int? FinancialYearId { get; init; }
        public string? VendorCode { get; init; }
        /// <summary>
        /// default! only silences the nullable warning, so a request that never sets LegalName
        /// still holds null at runtime.
        /// </summary>
        public string LegalName { get; init; } = default!;
        public string? TradeName { get; init; }
        public string? VendorType { get; init; }
        public string? Gstin { get; init; }
        public string? Pan { get; init; }
        public int? TaxTreatmentId { get; init; }
        /// <summary>
        /// Both GST flags start false, so an omitted value means not registered and no reverse
        /// charge.
        /// </summary>
        public bool IsRegisteredUnderGst { get; init; } = false;
        public bool ReverseChargeApplicability { get; init; } = false;
        public int? PaymentTermId { get; init; }
        public int? CreditDays { get; init; }
        public decimal? DefaultDiscountPct { get; init; }
        public int? DefaultExpenseLedgerId { get; init; }
        public int? DefaultPurchaseLedgerId { get; init; }
        public int? DefaultLedgerAccountId { get; init; }
        public string? Email { get; init; }
        public string? Phone { get; init; }
        public string? Website { get; init; }
        public string? Status { get; init; }
        /// <summary>
        /// An omitted IsActive yields an active vendor.
        /// </summary>
        public bool IsActive { get; init; } = true;
        public string? Remarks { get; init; }
        public string? SourceSystem { get; init; }
        public string? ExternalRefNo { get; init; }
    }
}
