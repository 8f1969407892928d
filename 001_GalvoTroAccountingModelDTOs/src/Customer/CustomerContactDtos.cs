/*
 * Immutable records for customer contacts: one is sent in to update a contact by its contact type
 * id, and the other is a row of a contact list that shows the type's name instead and has no
 * mobile number.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record UpdateCustomerContactRequest
{
    public int ContactTypeId { get; init; }
    public string ContactName { get; init; }
    public string? Designation { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Mobile { get; init; }
    public bool IsPrimary { get; init; }
    public bool IsActive { get; init; }

    /// <summary>
    /// Unlike in the list item, ContactName and RowVersion have no defaults, so they stay null when
    /// the sender leaves them out.
    /// </summary>
    public byte[] RowVersion { get; init; }
}

public sealed record CustomerContactListItem
{
    public int Id { get; init; }
    public string ContactTypeName { get; init; } = string.Empty;
    public string ContactName { get; init; } = string.Empty;
    public string? Designation { get; init; }
    public string? Phone { get; init; }
    public string? Email { get; init; }
    public bool IsPrimary { get; init; }
    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = [];
}
