/*
 * Immutable records for journal-entry maps: create and update requests, plus a list item that adds
 * the Id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Voucher;

public sealed record CreateJournalEntryMapRequest
{
    public string SourceDocumentType { get; init; } = default!;
    public int SourceDocumentId { get; init; }
    public string? SourceDocumentNo { get; init; }
    public string MappingType { get; init; } = default!;
    /// <summary>
    /// A created map is active unless the caller sets IsActive to false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateJournalEntryMapRequest
{
    public string SourceDocumentType { get; init; } = default!;
    public int SourceDocumentId { get; init; }
    public string? SourceDocumentNo { get; init; }
    public string MappingType { get; init; } = default!;
    /// <summary>
    /// Unlike the create request, IsActive has no initializer here, so omitting it means false.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// default! only silences nullable warnings; RowVersion stays null until a caller sets it.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}

public sealed record JournalEntryMapListItem
{
    public int Id { get; init; }
    public string SourceDocumentType { get; init; } = default!;
    public int SourceDocumentId { get; init; }
    public string? SourceDocumentNo { get; init; }
    public string MappingType { get; init; } = default!;
    public bool IsActive { get; init; }
}
