/*
 * Immutable summary of one vendor document without its file path or URL; RowVersion defaults to an
 * empty array when unset.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorDocumentListItem
{
    public int Id { get; init; }

    public string DocumentType { get; init; } = null!;

    public string DocumentName { get; init; } = null!;

    public DateTime UploadedOn { get; init; }

    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = [];
}
