/*
 * Immutable request record carrying the full editable state of a document number series, including
 * its numbering format.
 */
namespace GalvoTro.Accounting.Model.DTOs.DocumentStock;

public sealed record UpdateDocumentNumberSeriesRequest
{
    /// <summary>
    /// Both scope ids are nullable.
    /// </summary>
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }

    public string DocumentType { get; init; }
    public string Prefix { get; init; }
    public string? Suffix { get; init; }
    public int StartNumber { get; init; }
    public int CurrentNumber { get; init; }
    public int NumberPadding { get; init; }
    public string? Separator { get; init; }
    public bool IsActive { get; init; }

    /// <summary>
    /// Row version bytes sent along with the update.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
