using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Upi;

/// <summary>One independent check run against a payment screenshot at request time.</summary>
public sealed record UpiCheck
{
    public string Name { get; init; } = "";   // "Amount" | "Receiver" | "Authentic" | "UtrDuplicate"
    /// <summary>
    /// Defaults to Unknown, so a check that never sets it reads as neither Match nor Mismatch.
    /// </summary>
    public string Result { get; init; } = "Unknown"; // Match | Mismatch | Unknown
    public string Detail { get; init; } = "";
}

/// <summary>
/// What the backend OCR could read off ONE payment-status screenshot. Every scalar
/// field is nullable — null stands for anything that could not actually be read.
/// </summary>
public sealed record UpiProofReading
{
    public string? Utr { get; init; }
    /// <summary>
    /// Null means unread, so an unread amount stays distinct from a real zero.
    /// </summary>
    public decimal? Amount { get; init; }
    public string? Status { get; init; }      // Success | Pending | Failed | Refund | unknown
    public DateTime? PaidOn { get; init; }    // sender-side payment timestamp, local time
    /// <summary>Last few digits/characters of each account number shown. May include
    /// payee (receiver) and payer (sender) — partially masked in almost every UPI app.</summary>
    public IReadOnlyList<string> AccountLast4 { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Lists default to empty rather than null, unlike the scalars, so nothing read gives an empty
    /// list.
    /// </summary>
    public IReadOnlyList<string> UpiIds { get; init; } = Array.Empty<string>();
    public string? PayerName { get; init; }
}
