/*
 * Records that carry account groups between server and clients: a short list row, a full response
 * that adds ordering, the gross-profit flag and a row version, and the create and update request
 * bodies. The update body differs from create only in carrying IsActive and the RowVersion read
 * back from a response.
 */
namespace GalvoTro.Accounting.Model.DTOs.Accounting;

public sealed record AccountGroupListItem
{
    public int Id { get; init; }
    public string GroupCode { get; init; } = string.Empty;
    public string GroupName { get; init; } = string.Empty;
    /// <summary>Assets, Liabilities, Income or Expenses.</summary>
    public string NatureOfGroup { get; init; } = string.Empty;
    public int? ParentGroupId { get; init; }
    public string? ParentGroupName { get; init; }
    public bool IsSystemGroup { get; init; }
    public bool IsActive { get; init; }
}

public sealed record AccountGroupResponse
{
    public int Id { get; init; }
    public string GroupCode { get; init; } = string.Empty;
    public string GroupName { get; init; } = string.Empty;
    public string NatureOfGroup { get; init; } = string.Empty;
    public int? ParentGroupId { get; init; }
    public string? ParentGroupName { get; init; }
    public bool AffectsGrossProfit { get; init; }
    public int SortOrder { get; init; }
    public bool IsSystemGroup { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Defaults to an empty array rather than null, so a response built without a version still
    /// carries a non-null value.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateAccountGroupRequest
{
    /// <summary>
    /// null! leaves these non-nullable strings null until the request body sets them; nothing in
    /// this record checks that they were sent.
    /// </summary>
    public string GroupCode { get; init; } = null!;
    public string GroupName { get; init; } = null!;
    public string NatureOfGroup { get; init; } = null!;
    public int? ParentGroupId { get; init; }
    public bool AffectsGrossProfit { get; init; }
    public int SortOrder { get; init; }
}

public sealed record UpdateAccountGroupRequest
{
    public string GroupCode { get; init; } = null!;
    public string GroupName { get; init; } = null!;
    public string NatureOfGroup { get; init; } = null!;
    public int? ParentGroupId { get; init; }
    public bool AffectsGrossProfit { get; init; }
    public int SortOrder { get; init; }
    /// <summary>
    /// Defaults to true, so an update body that omits IsActive sends the group as active rather
    /// than inactive.
    /// </summary>
    public bool IsActive { get; init; } = true;
    /// <summary>
    /// The version taken from AccountGroupResponse; nullable, so a body may leave it out.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
