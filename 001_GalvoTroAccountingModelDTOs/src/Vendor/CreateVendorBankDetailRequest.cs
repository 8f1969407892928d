/*
 * Immutable init-only record carrying the fields a caller supplies to add a bank detail for a
 * vendor.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor
{
    public sealed record CreateVendorBankDetailRequest
    {
        /// <summary>
        /// The default! initializer only silences nullable warnings; if the value is never set, it
        /// still holds null.
        /// </summary>
        public string BankName { get; init; } = default!;
        public string AccountNumber { get; init; } = default!;
        public string AccountHolderName { get; init; } = default!;
        public string? Ifsccode { get; init; }
        public string? BranchName { get; init; }
        public bool IsDefault { get; init; } = false;
        /// <summary>
        /// IsActive starts as true when omitted, while IsDefault starts as false.
        /// </summary>
        public bool IsActive { get; init; } = true;
    }
}
