namespace GalvoTro.Accounting.Model.DTOs.Trade;
// ── Open-document editing: one line at a time ─────────────────────────────────

/// <summary>
///  What can be changed on one line of an open document. Every field is optional;
/// a null means "leave it". This is a DTO of its own rather than reuse of
/// SalesLineRequest so that a partial change cannot be misread as "set this to
/// blank" — which for BatchNo and SerialNo would silently strip a track.
/// </summary>
public class LineChange
{
    public decimal? Quantity { get; set; }
    public decimal? Rate { get; set; }
    public string? Description { get; set; }
    /// <summary>Separate from Quantity/Rate because "make this line a plain one" is a request too.</summary>
    public bool SetVariant { get; set; }
    /// <summary>
    /// Null here means "leave it", so clearing the variant needs SetVariant true together with a
    /// null VariantId.
    /// </summary>
    public int? VariantId { get; set; }
    public string? BatchNo { get; set; }
    public string? SerialNo { get; set; }
}
