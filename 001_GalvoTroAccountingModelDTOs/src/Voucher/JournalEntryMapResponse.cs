/*
 * An init-only record carrying one link between a voucher and a source document, with its mapping
 * type, an active flag and a row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Voucher;

public sealed record JournalEntryMapResponse
{
    public int Id { get; init; }
    public int VoucherId { get; init; }
    public string SourceDocumentType { get; init; }
    public int SourceDocumentId { get; init; }
    public string SourceDocumentNo { get; init; }
    public string MappingType { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}
