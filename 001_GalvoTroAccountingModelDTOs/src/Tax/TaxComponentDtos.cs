namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// Wire response format representing a single component breakdown under a tax rate.
/// </summary>
public sealed record TaxComponentResponse
{
    /// <summary>
    /// Gets the component row identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets the parent tax rate version identifier.
    /// </summary>
    public int TaxRateId { get; init; }

    /// <summary>
    /// Gets the unique component code within the rate.
    /// </summary>
    public string ComponentCode { get; init; } = string.Empty;

    /// <summary>
    /// Gets the display name of the component.
    /// </summary>
    public string ComponentName { get; init; } = string.Empty;

    /// <summary>
    /// Gets the specific tax fraction allocated to this breakdown.
    /// </summary>
    public decimal ComponentPercentage { get; init; }

    /// <summary>
    /// Gets the categorization of the component.
    /// </summary>
    public string ComponentType { get; init; } = string.Empty;

    /// <summary>
    /// Gets a value indicating whether this component metadata is active.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Gets the creation timestamp.
    /// </summary>
    public DateTime CreatedOn { get; init; }

    /// <summary>
    /// Gets the creator identity tag.
    /// </summary>
    public string CreatedBy { get; init; } = string.Empty;

    /// <summary>
    /// Gets concurrency timestamp tracking token.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

/// <summary>
/// Request payload for appending a component breakdown to an existing tax rate.
/// </summary>
public sealed record CreateTaxComponentRequest
{
    /// <summary>
    /// Gets the parent tax rate version identifier.
    /// </summary>
    public required int TaxRateId { get; init; }

    /// <summary>
    /// Gets the short unique module local component identifier code.
    /// </summary>
    public required string ComponentCode { get; init; }

    /// <summary>
    /// Gets the friendly descriptive name.
    /// </summary>
    public required string ComponentName { get; init; }

    /// <summary>
    /// Gets the specific tax fraction percentage.
    /// </summary>
    public required decimal ComponentPercentage { get; init; }

    /// <summary>
    /// Gets the categorization string.
    /// </summary>
    public string ComponentType { get; init; }
}

/// <summary>
/// Request payload for updating allowed mutable fields within an existing component breakdown row.
/// </summary>
/// <remarks>
/// Strict structural relationship to its parent rate, Code key, and ID identifier are immutable.
/// </remarks>
public sealed record UpdateTaxComponentRequest
{
    /// <summary>
    /// Gets the updated descriptive name.
    /// </summary>
    public required string ComponentName { get; init; }

    /// <summary>
    /// Gets the updated specific tax fraction percentage.
    /// </summary>
    public required decimal ComponentPercentage { get; init; }

    /// <summary>
    /// Gets the updated component categorization label.
    /// </summary>
    public string ComponentType { get; init; }

    /// <summary>
    /// Gets optimistic concurrency token for validating parallel edits.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}
