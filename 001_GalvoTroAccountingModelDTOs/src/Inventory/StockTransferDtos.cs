using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>
/// Godown-wise stock picture for one product. One row per godown.
/// </summary>
public sealed class StockAvailabilityDto
{
    /// <summary>
    /// Godowns where this item currently carries stock.
    /// </summary>
    public List<GodownStockDto> Godowns { get; set; } = new();

    /// <summary>
    /// Id of the godown this item is supposed to be stored at. Null if unset.
    /// </summary>
    public int? DefaultWarehouseId { get; set; }

    /// <summary>False for an item whose stock is not tracked.</summary>
    public bool StockTracked { get; set; }

    /// <summary>True when the item's stock is tracked by lots.</summary>
    public bool LotTracked { get; set; }

    /// <summary>
    /// The number a new transfer would be given, e.g. "ST-00012". Null when
    /// no numbering is available.
    /// </summary>
    public string? TransferNo { get; set; }
}

/// <summary>
/// One entry in StockAvailabilityDto.Godowns, describing a single godown.
/// </summary>
public sealed class GodownStockDto
{
    public int WarehouseId { get; set; }
    /// <summary>
    /// Starts as an empty string rather than null when no name is set.
    /// </summary>
    public string WarehouseName { get; set; } = "";

    /// <summary>Flags the item's default godown.</summary>
    public bool IsDefault { get; set; }

    /// <summary>
    /// Quantity held in this godown; a decimal, so fractional quantities are kept exactly.
    /// </summary>
    public decimal Available { get; set; }

    /// <summary>
    /// False when a transfer cannot move stock out of this godown.
    /// </summary>
    public bool CanTransfer { get; set; } = true;
}

/// <summary>
/// Moves stock out of one godown into another.
/// </summary>
public sealed class CreateStockTransferRequest
{
    public int ProductId { get; set; }
    /// <summary>
    /// Stock leaves FromWarehouseId and lands in ToWarehouseId; this type itself does not check
    /// that the two differ.
    /// </summary>
    public int FromWarehouseId { get; set; }
    public int ToWarehouseId { get; set; }
    public decimal Quantity { get; set; }

    /// <summary>Optional note.</summary>
    public string? Note { get; set; }
}
