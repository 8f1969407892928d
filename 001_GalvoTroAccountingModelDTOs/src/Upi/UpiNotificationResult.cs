namespace GalvoTro.Accounting.Model.DTOs.Upi;
/// <summary>What became of a payment notice.</summary>
public sealed record UpiNotificationResult
{
    /// <summary>
    /// An empty string rather than null until an outcome is set.
    /// </summary>
    public string Outcome { get; init; } = "";
    public string? Reference { get; init; }
}
