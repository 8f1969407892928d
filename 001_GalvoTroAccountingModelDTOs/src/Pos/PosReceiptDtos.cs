namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>One printed line of a POS receipt.</summary>
public sealed record PosReceiptLine
{
    public int LineNo { get; init; }
    public int ProductId { get; init; }
    public string Name { get; init; } = "";
    public string? Code { get; init; }
    public string? Hsn { get; init; }
    public string? Unit { get; init; }
    public decimal Quantity { get; init; }
    public decimal ReturnedQuantity { get; init; }
    public decimal Rate { get; init; }
    public decimal Discount { get; init; }
    public decimal Taxable { get; init; }
    public decimal TaxPercent { get; init; }
    public decimal Tax { get; init; }
    public decimal Net { get; init; }
}

/// <summary>One tender on a POS receipt; Tendered is the cash handed over.</summary>
public sealed record PosReceiptPayment
{
    public string Mode { get; init; } = "";
    public decimal Amount { get; init; }
    public decimal? Tendered { get; init; }
    public string? ReferenceNo { get; init; }
}
