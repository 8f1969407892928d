/*
 * Records for documents attached to a customer: a list row with type, name and upload time, and a
 * response and create and update bodies that add a file path and a URL.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerDocumentListItem
{
    public int Id { get; init; }
    public string DocumentType { get; init; } = null!;
    public string DocumentName { get; init; } = null!;
    public DateTime UploadedOn { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The list row carries RowVersion, defaulting to an empty array.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CustomerDocumentResponse
{
    public int Id { get; init; }
    public int CustomerId { get; init; }
    public string DocumentType { get; init; } = null!;
    public string DocumentName { get; init; } = null!;
    /// <summary>
    /// Both FilePath and FileUrl are nullable; nothing here requires either one.
    /// </summary>
    public string? FilePath { get; init; }
    public string? FileUrl { get; init; }
    public DateTime UploadedOn { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = null!;
}

public sealed record CreateCustomerDocumentRequest
{
    public string DocumentType { get; init; } = null!;
    public string DocumentName { get; init; } = null!;
    public string? FilePath { get; init; }
    public string? FileUrl { get; init; }
    /// <summary>
    /// A plain DateTime with no initializer, so a body that omits it sends DateTime.MinValue.
    /// </summary>
    public DateTime UploadedOn { get; init; }
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateCustomerDocumentRequest
{
    public string DocumentType { get; init; } = null!;
    public string DocumentName { get; init; } = null!;
    public string? FilePath { get; init; }
    public string? FileUrl { get; init; }
    public DateTime UploadedOn { get; init; }
    /// <summary>
    /// No initializer on update, so an omitted IsActive arrives as false.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// Non-nullable in type but null until the body supplies it.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
