/*
 * Init-only record carrying a cash flow category id and optional, nullable remarks.
 */
namespace GalvoTro.Accounting.Model.DTOs.Voucher
{
    public sealed record OverrideVoucherCashFlowCategoryRequest
    {
        public int CashFlowCategoryId { get; init; }

        public string? Remarks { get; init; }
    }
}
