/*
 * Holds one incoming UPI payment notice as init-only values, fixed once the record is built.
 */
namespace GalvoTro.Accounting.Model.DTOs.Upi;
/// <summary>One incoming payment notice.</summary>
public sealed record UpiNotification
{
    /// <summary>
    /// Every field but Amount is nullable, so a notice may arrive without any of them.
    /// </summary>
    public string? Utr { get; init; }
    public decimal Amount { get; init; }
    public string? Status { get; init; }
    public string? Reference { get; init; }
    public string? Note { get; init; }
    public string? PayerName { get; init; }
    public string? PayerUpiId { get; init; }
    public DateTime? PaidOn { get; init; }
}
