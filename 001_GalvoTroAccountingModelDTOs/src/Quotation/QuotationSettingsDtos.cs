namespace GalvoTro.Accounting.Model.DTOs.Quotation;

/// <summary>
/// The quotation settings: the comparison score weights, the price
/// tolerances and the default validity.
/// </summary>
public sealed class QuotationSettingsDto
{
    /// <summary>
    /// The four weight defaults sum to 100. Nothing here keeps an edited set at that total.
    /// </summary>
    public int WeightPrice { get; set; } = 50;

    public int WeightQuality { get; set; } = 20;

    public int WeightDelivery { get; set; } = 15;

    public int WeightTerms { get; set; } = 15;

    /// <summary>The price tolerance percentage.</summary>
    public decimal PriceTolerancePct { get; set; } = 2m;

    /// <summary>The price alert percentage.</summary>
    public decimal PriceAlertPct { get; set; } = 5m;

    public int CreepMinLines { get; set; } = 5;

    /// <summary>
    /// The defaults keep CreepMinPct at 1, below CreepMaxPct at 5. This class does not enforce min
    /// at or below max.
    /// </summary>
    public decimal CreepMinPct { get; set; } = 1m;

    public decimal CreepMaxPct { get; set; } = 5m;

    /// <summary>
    /// A count of days, 15 unless changed.
    /// </summary>
    public int DefaultValidityDays { get; set; } = 15;
}

/// <summary>
/// A vendor's override of the quotation settings. A null value is not
/// overridden.
/// </summary>
public sealed class VendorQuotationSettingsDto
{
    public int VendorId { get; set; }

    public string? VendorName { get; set; }

    /// <summary>
    /// Null means this vendor uses the company value. 0 would be a real override.
    /// </summary>
    public int? WeightPrice { get; set; }

    public int? WeightQuality { get; set; }

    public int? WeightDelivery { get; set; }

    public int? WeightTerms { get; set; }

    public decimal? PriceTolerancePct { get; set; }

    public decimal? PriceAlertPct { get; set; }

    public int? CreepMinLines { get; set; }

    public decimal? CreepMinPct { get; set; }

    public decimal? CreepMaxPct { get; set; }

    /// <summary>Whether the vendor has an override.</summary>
    public bool HasOverride { get; set; }
}

/// <summary>
/// One entry of the settings change log.
/// </summary>
public sealed class SettingLogItem
{
    public long Id { get; set; }

    /// <summary>Company by default.</summary>
    public string Scope { get; set; } = "Company";

    public string SettingKey { get; set; } = string.Empty;

    public int? VendorId { get; set; }

    public string? VendorName { get; set; }

    public string? OldValue { get; set; }

    public string? NewValue { get; set; }

    public string? ChangedBy { get; set; }

    public DateTime ChangedOn { get; set; }
}
