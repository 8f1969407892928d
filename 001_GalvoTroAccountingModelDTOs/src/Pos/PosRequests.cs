/*
 * Defines the request and response records for point-of-sale work: shift entries, quick creation
 * of items and customers, the till's tile data, customer dues with open bills, and due payments.
 * Each is a sealed record with init-only properties, so instances compare by value and are set
 * only while being initialised.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pos;

public sealed record PosShiftLine
{
    public string EntryType { get; init; } = "";
    public string Mode { get; init; } = "";
    public decimal Amount { get; init; }
    public string? Description { get; init; }
}

public sealed record PosQuickItemRequest
{
    public string Name { get; init; } = "";
    public decimal Rate { get; init; }
    /// <summary>
    /// Mrp and TaxCodeId are nullable, so leaving them out gives null, whereas Rate falls back to
    /// zero.
    /// </summary>
    public decimal? Mrp { get; init; }
    public string? Barcode { get; init; }
    public int? TaxCodeId { get; init; }
}

public sealed record PosQuickCustomerRequest
{
    public string Name { get; init; } = "";
    public string? Phone { get; init; } = "";
}

// Kassa uchun barcha bo'limlar (kategoriya + favourite + top + mahsulotlar) bitta javobda.
public sealed record PosTilesResponse
{
    /// <summary>
    /// Each list defaults to an empty array, so an omitted section reads as empty rather than null.
    /// </summary>
    public IReadOnlyList<PosLookupItem> Categories { get; init; } = Array.Empty<PosLookupItem>();
    public IReadOnlyList<int> FavouriteIds { get; init; } = Array.Empty<int>();
    public IReadOnlyList<int> TopIds { get; init; } = Array.Empty<int>();
    public IReadOnlyList<PosProductDto> Products { get; init; } = Array.Empty<PosProductDto>();
}

// Qarzdor mijoz va uning ochiq (ochilmagan) hisob-fakturalari.
public sealed record PosDueBill
{
    public int SalesInvoiceId { get; init; }
    public string DocumentNo { get; init; } = "";
    public DateOnly DocumentDate { get; init; }
    public decimal Balance { get; init; }
}

public sealed record PosCustomerDuesDto
{
    public int CustomerId { get; init; }
    public string Name { get; init; } = "";
    public string? Phone { get; init; }
    public decimal Outstanding { get; init; }
    public decimal? CreditLimit { get; init; }
    public IReadOnlyList<PosDueBill> Bills { get; init; } = Array.Empty<PosDueBill>();
}

public sealed record PosDueRequest
{
    /// <summary>
    /// null! only silences nullable warnings, so this stays null unless the caller sets it.
    /// </summary>
    public string ClientRequestId { get; init; } = null!;
    public int CustomerId { get; init; }
    /// <summary>
    /// An omitted Mode becomes "Cash".
    /// </summary>
    public string Mode { get; init; } = "Cash";
    public decimal Amount { get; init; }
    public string? ReferenceNo { get; init; }
    public int? UpiCollectionId { get; init; }
}
