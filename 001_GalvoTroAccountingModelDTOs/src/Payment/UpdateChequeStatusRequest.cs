/*
 * Carries a cheque's new status string, with an optional cleared-on date and bounce reason, plus
 * the caller's row version bytes.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment {
    public sealed record UpdateChequeStatusRequest {

        public string ChequeStatus { get; init; } = default!;

        public DateOnly? ChequeClearedOn { get; init; }

        public string? ChequeBounceReason { get; init; }

        public byte[] RowVersion { get; init; } = default!;
    }
}
