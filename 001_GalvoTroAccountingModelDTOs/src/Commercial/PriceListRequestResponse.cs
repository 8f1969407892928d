/*
 * Defines an update request for a price list, whose annotated fields a data-annotations validator
 * checks, and a slimmer list item that shows a currency name instead of the currency id.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record UpdatePriceListRequest
{
    /// <summary>
    /// Required rejects null, empty or whitespace-only codes, and StringLength caps them at 40
    /// characters, so a 41-character code fails validation.
    /// </summary>
    [Required, StringLength(40)] public string PriceListCode { get; init; } = default!;
    [Required, StringLength(150)] public string PriceListName { get; init; } = default!;
    public int? CurrencyId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// This field has no annotations, so a request without a RowVersion still passes validation and
    /// the property stays null.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}

public sealed record PriceListListItem
{
    public int Id { get; init; }
    public string PriceListCode { get; init; } = default!;
    public string PriceListName { get; init; } = default!;
    public string? CurrencyName { get; init; }
    public bool IsActive { get; init; }
}
