/*
 * Response and create body for a customer's contact people; the response adds the contact type's
 * name, the customer id and RowVersion, none of which the create body takes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerContactResponse
{
    public int Id { get; init; }
    public int CustomerId { get; init; }
    public int ContactTypeId { get; init; }
    public string ContactTypeName { get; init; } = string.Empty;
    public string ContactName { get; init; } = string.Empty;
    public string? Designation { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Mobile { get; init; }
    public bool IsPrimary { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateCustomerContactRequest
{
    public int ContactTypeId { get; init; }
    public string ContactName { get; init; } = null!;
    public string? Designation { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Mobile { get; init; }
    /// <summary>
    /// IsPrimary has no initializer and is false unless set, while IsActive defaults to true.
    /// </summary>
    public bool IsPrimary { get; init; }
    public bool IsActive { get; init; } = true;
}
