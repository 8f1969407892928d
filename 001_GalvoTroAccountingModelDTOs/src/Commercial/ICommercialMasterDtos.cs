/*
 * Immutable shapes for payment mode and price list data, where create requests carry only
 * user-entered fields and default to active, while the update request and the price list response
 * add a RowVersion byte array.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Commercial;

#region -- Payment Mode DTOs --
public sealed record CreatePaymentModeRequest
{
    public string ModeCode { get; init; } = null!;
    public string ModeName { get; init; } = null!;
    public string? Description { get; init; }
    /// <summary>
    /// Defaults to true, so a create request that omits the flag describes an active mode.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdatePaymentModeRequest
{
    public string ModeCode { get; init; } = null!;
    public string ModeName { get; init; } = null!;
    public string? Description { get; init; }
    /// <summary>
    /// Has no default, unlike the create request, so an omitted flag reads as false.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// The null! initializer only silences nullable warnings, and the array stays null unless the
    /// caller sets it.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}

public sealed record PaymentModeListItem
{
    public int Id { get; init; }
    public string ModeCode { get; init; } = null!;
    public string ModeName { get; init; } = null!;
    public bool IsActive { get; init; }
}
#endregion



#region -- Price List DTOs --
public sealed record PriceListResponse
{
    public int Id { get; init; }
    public string PriceListCode { get; init; } = null!;
    public string PriceListName { get; init; } = null!;
    public int? CurrencyId { get; init; }
    public string? CurrencyName { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The only property with a set accessor, so it can be assigned after the record is built.
    /// </summary>
    public int CompanyId { get; set; }
    public byte[] RowVersion { get; init; } = null!;
}

public sealed record CreatePriceListRequest
{
    public string PriceListCode { get; init; } = null!;
    public string PriceListName { get; init; } = null!;
    public int? CurrencyId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; } = true;
}
#endregion
