namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>Out — a till session.</summary>
public sealed record PosSessionDto
{
    public int Id { get; init; }
    public int CounterId { get; init; }
    public string CounterCode { get; init; } = "";
    public string CounterName { get; init; } = "";

    // Counter sale-behaviour flags, carried into the session so the till can
    // enforce them without a counter lookup per tap.
    public bool PricesIncludeTax { get; init; }
    public bool AllowNegativeStock { get; init; }
    public bool CanChangeRate { get; init; }
    public bool AllowQuickAdd { get; init; }

    /// <summary>TaxInvoice | CashMemo — default bill kind for this counter's sales.</summary>
    public string BillType { get; init; } = "TaxInvoice";

    /// <summary>Counter-default UPI details for the QR pay screen and receipt footer.</summary>
    public string? UpiId { get; init; }
    public string? UpiName { get; init; }

    /// <summary>Default bank account for UPI collections at this counter.</summary>
    public int? UpiAccountId { get; init; }
    public string? UpiMerchantCode { get; init; }

    /// <summary>True when UPI collections confirm immediately without the bank-feed UTR match.</summary>
    public bool UpiAutoConfirm { get; init; }

    /// <summary>True when UPI collections require the customer's UTR/reference.</summary>
    public bool UpiRequireUtr { get; init; }

    /// <summary>Off | Prefix | Feed — how the till reads weighing-scale barcodes.</summary>
    public string ScaleMode { get; init; } = "Off";

    /// <summary>A 2-digit string (default "21") — products whose barcode starts with
    /// this prefix are weighing-scale labels.</summary>
    public string ScalePrefix { get; init; } = "21";

    public string CashierUserId { get; init; } = "";
    public string CashierName { get; init; }
    /// <summary>
    /// Free text, empty by default; this record does not restrict it to known states.
    /// </summary>
    public string Status { get; init; } = "";
    public DateTime OpenedOn { get; init; }
    /// <summary>
    /// Not nullable: a session built without an opening float reads as zero cash, not as unknown.
    /// </summary>
    public decimal OpeningCash { get; init; }
    /// <summary>
    /// ClosedOn and the cash figures below stay null until set, so an unreconciled session is told
    /// apart from one whose count balanced at a zero difference.
    /// </summary>
    public DateTime? ClosedOn { get; init; }
    public decimal? ExpectedCash { get; init; }
    public decimal? CountedCash { get; init; }
    public decimal? CashDifference { get; init; }
    public string? Notes { get; init; }
}
