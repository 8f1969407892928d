/*
 * Carries the fields sent to save a UPI account tied to a bank account by id; unset strings start
 * empty, not null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Upi;

public sealed record SaveUpiAccountRequest
{
    public int BankAccountId { get; init; }
    public string UpiId { get; init; } = "";
    public string PayeeName { get; init; } = "";
    public string Label { get; init; } = "";
    public string? MerchantCode { get; init; }
    public string ConfirmMode { get; init; } = "Manual";
    public bool IsDefault { get; init; }
    public bool RequireUtr { get; init; }
    /// <summary>“Read proof with AI” — default on.</summary>
    public bool ReadProofWithAi { get; init; } = true;
    /// <summary>
    /// With no initializer, IsActive is false when omitted, unlike ReadProofWithAi.
    /// </summary>
    public bool IsActive { get; init; }
}
