/*
 * Init-only record holding the editable bank detail fields, plus a RowVersion byte array like the
 * one VendorBankDetailResponse exposes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor
{
    public sealed record UpdateVendorBankDetailRequest
    {
        public string BankName { get; init; } = default!;
        public string AccountNumber { get; init; } = default!;
        public string AccountHolderName { get; init; } = default!;
        public string? Ifsccode { get; init; }
        public string? BranchName { get; init; }
        public bool IsDefault { get; init; } = false;
        /// <summary>
        /// Unlike the create request, IsActive has no initializer, so an omitted value is false
        /// rather than true.
        /// </summary>
        public bool IsActive { get; init; }
        public byte[] RowVersion { get; init; } = default!;
    }
}
