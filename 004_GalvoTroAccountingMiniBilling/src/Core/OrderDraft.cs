namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// One line as the counter has it so far. Nothing here is validated — a half-filled row in an
/// editable list is a normal state, and rejecting it on every keystroke would punish the clerk
/// for being in the middle of reading out a number.
/// </summary>
public sealed class OrderLine
{
    /// <summary>
    /// Stays 0 until a product is picked.
    /// </summary>
    public int ProductId { get; set; }

    public string Name { get; set; } = "";
    /// <summary>
    /// A new line bills one unit until the clerk changes it.
    /// </summary>
    public decimal Quantity { get; set; } = 1m;
    public decimal Rate { get; set; }

    public decimal TaxPercent { get; set; }

    public decimal DiscountPercent { get; set; }
}

/// <summary>
/// Everything a bill on the screen holds before it is saved.
/// </summary>
public sealed class OrderDraft
{
    public int? CustomerId { get; set; }
    public string? CustomerName { get; set; }
    public int? CustomerStateId { get; set; }
    public string? GuestName { get; set; }
    public string? GuestPhone { get; set; }

    /// <summary>
    /// Starts empty, never null, so a new bill has no lines.
    /// </summary>
    public List<OrderLine> Lines { get; set; } = [];

    public decimal BillDiscountAmount { get; set; }
    /// <summary>
    /// A bill is cash unless another mode is chosen.
    /// </summary>
    public string PaymentMode { get; set; } = "Cash";

    /// <summary>
    /// Identifies this save, so that a repeated submission of the same draft is recognised
    /// instead of posted twice.
    /// </summary>
    public string ClientRequestId { get; set; } = Guid.NewGuid().ToString("N");
}
