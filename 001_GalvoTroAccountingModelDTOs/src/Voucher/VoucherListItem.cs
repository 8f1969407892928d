namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// One row in the paginated voucher list shown on the index grid.
/// Slim — no lines.
/// </summary>
public sealed record VoucherListItem
{
    /// <summary>
    /// Being a record, two items are equal only when every property matches, Id included.
    /// </summary>
    public int      Id                          { get; init; }
    /// <summary>
    /// null! only silences the nullable warning. VoucherNo, VoucherTypeName, DocumentStatus and
    /// PostingStatus still hold null unless set when the record is built.
    /// </summary>
    public string   VoucherNo                   { get; init; } = null!;
    public DateOnly VoucherDate                 { get; init; }

    public string   VoucherTypeName             { get; init; } = null!;

    public decimal  TotalDebit                  { get; init; }
    public decimal  TotalCredit                 { get; init; }

    public string   DocumentStatus              { get; init; } = null!;
    public string   PostingStatus               { get; init; } = null!;
    public string?  Narration                   { get; init; }

    /// <summary>
    /// Effective cash-flow category name for this voucher, if any.
    /// </summary>
    public string?  CashFlowCategoryName        { get; init; }

    /// <summary>
    /// True when the header carries an explicit cash-flow category.
    /// </summary>
    public bool     IsCashFlowCategoryOverridden { get; init; }

    public bool     IsActive                    { get; init; }
}
