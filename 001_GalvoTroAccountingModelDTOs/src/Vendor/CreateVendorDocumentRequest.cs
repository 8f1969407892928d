/*
 * Immutable input for creating a vendor document; IsActive starts true unless set, and unset name
 * fields stay null despite their non-nullable types.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record CreateVendorDocumentRequest
{
    public string DocumentType { get; init; } = null!;

    public string DocumentName { get; init; } = null!;

    public string? FilePath { get; init; }

    public string? FileUrl { get; init; }

    public DateTime UploadedOn { get; init; }

    public bool IsActive { get; init; } = true;
}
