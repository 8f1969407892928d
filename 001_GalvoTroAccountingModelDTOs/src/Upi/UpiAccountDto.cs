/*
 * Describes a stored UPI account for reading. It adds the linked bank's name and last four account
 * digits to the saved fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.Upi;

public sealed record UpiAccountDto
{
    public int Id { get; init; }
    public int BankAccountId { get; init; }
    public string BankName { get; init; } = "";
    public string AccountLast4 { get; init; } = "";
    public string UpiId { get; init; } = "";
    public string PayeeName { get; init; } = "";
    public string Label { get; init; } = "";
    public string? MerchantCode { get; init; }
    public string ConfirmMode { get; init; } = "Manual";
    public bool IsDefault { get; init; }
    public bool RequireUtr { get; init; }
    /// <summary>“Read proof with AI” per-account flag.</summary>
    public bool ReadProofWithAi { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Both this and LastNotificationOn are nullable and have no counterpart in the save request.
    /// </summary>
    public string? DeviceKey { get; init; }
    public DateTime? LastNotificationOn { get; init; }
}
