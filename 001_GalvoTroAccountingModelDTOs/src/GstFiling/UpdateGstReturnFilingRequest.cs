/*
 * Carries changes to a filing's due date, status and remarks, together with its row version bytes.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.GstFiling
{
    public sealed record UpdateGstReturnFilingRequest
    {
        public DateOnly? DueDate { get; init; }

        public string Status { get; init; } = null!;

        public string? Remarks { get; init; }

        public byte[] RowVersion { get; init; } = null!;
    }
}
