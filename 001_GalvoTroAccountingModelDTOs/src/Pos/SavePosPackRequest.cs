namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>POS PackAdd-এর মতো: কোন পথের কেনা/বেচা-র জন্য একটা নির্দিষ্ট পণ্যের নতুন প্যাক (NOS/KORE/MON… সাইজ ইউনিট)।</summary>
public sealed record SavePosPackRequest
{
    public int ProductId { get; init; }              // ddr_com_item.item_id
    public string PackName { get; init; } = "";       // প্যাক ইউনিট (op_unit) — যেমন কাটুন/ডজন/MON..
    /// <summary>
    /// Worked example: with Factor 12, one pack counts as 12 base units, so 3 packs are 36 units.
    /// </summary>
    public decimal Factor { get; init; }              // 1 প্যাক = কত মূল ইউনিট (conv_fac)
    public decimal SellingPrice { get; init; }
    public string? Barcode { get; init; }
}

/// <summary>একটা সংরক্ষিত প্যাক — PackAdd LoadPackList-এর সমতুল্য।</summary>
public sealed record PosPackDto
{
    public int Id { get; init; }                      // ddr_com_item.op_id
    public int ProductId { get; init; }               // ddr_com_item.item_id
    public string ProductName { get; init; } = "";
    public string PackName { get; init; } = "";
    public decimal Factor { get; init; }
    public decimal SellingPrice { get; init; }
    public string? Barcode { get; init; }
}
