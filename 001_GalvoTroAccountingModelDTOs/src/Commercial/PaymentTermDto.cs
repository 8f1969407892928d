/*
 * Defines the payment term shapes: a full response, a create request, an update request and a
 * short list item. Both requests carry DataAnnotations rules, and the update request also sends
 * back the RowVersion that the response returns.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record PaymentTermResponse
{
    public int Id { get; init; }
    public string TermCode { get; init; }
    public string TermName { get; init; }
    public int DueDays { get; init; }
    public int? DiscountDays { get; init; }
    public decimal? DiscountPercentage { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Uses set rather than init, so it can be changed after construction.
    /// </summary>
    public int CompanyId { get; set; }
    public byte[] RowVersion { get; init; }
}

public sealed record CreatePaymentTermRequest
{
    /// <summary>
    /// Required rejects null, empty or whitespace text, and the length must be 2 to 20 characters
    /// inclusive.
    /// </summary>
    [Required, StringLength(20, MinimumLength = 2)]
    public string TermCode { get; init; } = string.Empty;

    [Required, StringLength(100, MinimumLength = 2)]
    public string TermName { get; init; } = string.Empty;

    [Range(0, 9999)]
    public int DueDays { get; init; }

    /// <summary>
    /// Range bounds are inclusive and a null value passes, so either discount field may be left
    /// out.
    /// </summary>
    [Range(0, 365)]
    public int? DiscountDays { get; init; }

    [Range(0, 100)]
    public decimal? DiscountPercentage { get; init; }

    public string? Description { get; init; }
    /// <summary>
    /// Defaults to true when the caller leaves it out, while the update request has no such
    /// default.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdatePaymentTermRequest
{
    [Required] public string TermCode { get; init; }
    [Required] public string TermName { get; init; }
    [Range(0, 9999)] public int DueDays { get; init; }
    [Range(0, 365)] public int? DiscountDays { get; init; }
    [Range(0, 100)] public decimal? DiscountPercentage { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}

public sealed record PaymentTermListItem
{
    public int Id { get; init; }
    public string TermCode { get; init; }
    public string TermName { get; init; }
    public int DueDays { get; init; }
    public bool IsActive { get; init; }
}
