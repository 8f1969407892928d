/*
 * Immutable input for changing a vendor document. Unlike the create request, IsActive defaults to
 * false when omitted, and it adds a RowVersion byte array.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record UpdateVendorDocumentRequest
{
    public string DocumentType { get; init; } = null!;

    public string DocumentName { get; init; } = null!;

    public string? FilePath { get; init; }

    public string? FileUrl { get; init; }

    public DateTime UploadedOn { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// The null-forgiving default only silences compiler warnings, so an unset value stays null.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
