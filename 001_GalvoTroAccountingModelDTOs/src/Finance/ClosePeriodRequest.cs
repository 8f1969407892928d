namespace GalvoTro.Accounting.Model.DTOs.Finance;

/// <summary>
/// Optional free-form remarks attached to a period close. Nothing in the
/// request is required.
/// </summary>
public sealed record ClosePeriodRequest
{
    /// <summary>
    /// Optional remarks captured on the close record — nullable so a
    /// no-remarks close uses the same call shape.
    /// </summary>
    public string? Remarks { get; init; }
}
