/*
 * Init-only request for creating one GST return filing. The period is given both as a year with an
 * optional month or quarter and as explicit start and end dates.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.GstFiling
{
    public sealed record CreateGstReturnFilingRequest
    {
        public int? BranchId { get; init; }
        public int? FinancialYearId { get; init; }

        /// <summary>
        /// The null! default only silences nullable warnings, so an unset value is still null.
        /// </summary>
        public string ReturnType { get; init; } = null!;

        public string PeriodType { get; init; } = null!;

        public int PeriodYear { get; init; }

        public int? PeriodMonth { get; init; }

        public int? PeriodQuarter { get; init; }

        public DateOnly PeriodStartDate { get; init; }

        public DateOnly PeriodEndDate { get; init; }

        public DateOnly? DueDate { get; init; }
        public string? Remarks { get; init; }
    }
}
