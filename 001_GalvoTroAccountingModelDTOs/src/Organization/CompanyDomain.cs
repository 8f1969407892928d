namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Response for a single company domain binding.</summary>
public sealed record CompanyDomainResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string DomainName { get; init; } = string.Empty;
    public bool IsPrimary { get; init; }
    public bool IsActive { get; init; }
    public bool IsDeleted { get; init; }
    public DateTime CreatedOn { get; init; }
    public byte[] RowVersion { get; init; }
}

/// <summary>Request to add a new domain binding to a company.</summary>
public sealed record CreateCompanyDomainRequest
{
    /// <summary>
    /// Required, so a create request cannot be built without a domain. IsPrimary defaults to false
    /// when left out.
    /// </summary>
    public required string DomainName { get; init; }

    /// <summary>Set as primary domain.</summary>
    public bool IsPrimary { get; init; }
}

/// <summary>Request to update an existing domain binding.</summary>
public sealed record UpdateCompanyDomainRequest
{
    public required string DomainName { get; init; }

    /// <summary>
    /// Not required, so an update that omits it sends false. DomainName and RowVersion must always
    /// be set.
    /// </summary>
    public bool IsActive { get; init; }

    public required byte[] RowVersion { get; init; }
}
