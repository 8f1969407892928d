/*
 * Immutable record describing one vendor bank detail, adding its own Id and the owning VendorId to
 * the request fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor
{
    public sealed record VendorBankDetailResponse
    {
        public int Id { get; init; }
        public int VendorId { get; init; }
        public string BankName { get; init; } = default!;
        public string AccountNumber { get; init; } = default!;
        public string AccountHolderName { get; init; } = default!;
        /// <summary>
        /// Ifsccode and BranchName are nullable, so absent values stay null rather than becoming
        /// empty strings.
        /// </summary>
        public string? Ifsccode { get; init; }
        public string? BranchName { get; init; }
        public bool IsDefault { get; init; }
        public bool IsActive { get; init; }
        /// <summary>
        /// Because RowVersion uses default!, it is null unless set; the tax profile list item
        /// starts with an empty array instead.
        /// </summary>
        public byte[] RowVersion { get; init; } = default!;
    }
}
