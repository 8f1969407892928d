/*
 * Init-only record describing one vendor tax profile as a list row, with nullable GST and tax
 * treatment text and three flags.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor
{
    public sealed record VendorTaxProfileListItem
    {
        public int Id { get; init; }
        public string? Gstin { get; init; }
        public string? GstRegistrationType { get; init; }
        public string? TaxTreatmentName { get; init; }
        public bool IsReverseChargeApplicable { get; init; }
        public bool IsMsmeRegistered { get; init; }
        public bool IsActive { get; init; }
        /// <summary>
        /// Array.Empty&lt;byte&gt;() makes an unset RowVersion a zero-length array, so it is null
        /// only if null is assigned explicitly.
        /// </summary>
        public byte[] RowVersion { get; init; } = Array.Empty<byte>();
    }
}
