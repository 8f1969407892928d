namespace GalvoTro.Accounting.Model.DTOs.Finance;

/// <summary>
/// Optional remarks captured when a closed period is reopened.
/// </summary>
public sealed record ReopenPeriodRequest
{
    /// <summary>
    /// Optional remarks captured at reopen time — nullable so a no-remarks
    /// reopen uses the same call shape.
    /// </summary>
    public string? Remarks { get; init; }
}
