/*
 * Request to generate filing periods for a financial year, which is required here, while the
 * branch stays optional.
 */
namespace GalvoTro.Accounting.Model.DTOs.GstFiling
{
    public sealed record GenerateGstFilingPeriodsRequest
    {
        public int FinancialYearId { get; init; }

        public int? BranchId { get; init; }

        public string ReturnType { get; init; } = null!;

        public string PeriodType { get; init; } = null!;
    }
}
