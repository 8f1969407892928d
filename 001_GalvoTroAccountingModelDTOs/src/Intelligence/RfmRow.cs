namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// One customer's RFM (Recency/Frequency/Monetary) profile with its scores.
/// </summary>
public sealed record RfmRow
{
    public int CustomerId { get; init; }
    public string Customer { get; init; }
    /// <summary>
    /// Nullable, so a row can have no last invoice date; RecencyDays is a plain int and carries no
    /// such marker.
    /// </summary>
    public DateOnly? LastInvoice { get; init; }

    public int RecencyDays { get; init; }
    public int Frequency { get; init; }
    public decimal Monetary { get; init; }

    public int RScore { get; init; }
    public int FScore { get; init; }
    public int MScore { get; init; }

    /// <summary>Customer segment.</summary>
    public string Segment { get; init; }

    /// <summary>Suggested action for the segment.</summary>
    public string Action { get; init; }
}
