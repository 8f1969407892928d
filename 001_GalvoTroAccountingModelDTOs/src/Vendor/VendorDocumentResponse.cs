/*
 * Immutable full view of one vendor document, including its owning VendorId and file location
 * fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorDocumentResponse
{
    public int Id { get; init; }
    public int VendorId { get; init; }
    public string DocumentType { get; init; } = null!;
    public string DocumentName { get; init; } = null!;
    public string? FilePath { get; init; }
    public string? FileUrl { get; init; }
    public DateTime UploadedOn { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Unlike the list items' empty-array default, this stays null if never assigned.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
