/*
 * Immutable record holding one GST return filing: branch and financial year with names, covered
 * period, due date, status, filing details, amounts and a row version. All properties are
 * init-only, so changes use with-expressions.
 */
namespace GalvoTro.Accounting.Model.DTOs.GstFiling;

public sealed record GstReturnFilingResponse
{
    public int                Id                 { get; init; }
    public int?               BranchId           { get; init; }
    public string?            BranchName         { get; init; }
    public int?               FinancialYearId    { get; init; }
    public string?            FinancialYearName  { get; init; }
    /// <summary>
    /// ReturnType, PeriodType and Status have no initializer, so they stay null unless the creator
    /// sets them.
    /// </summary>
    public string             ReturnType         { get; init; }
    public string             PeriodType         { get; init; }
    public int                PeriodYear         { get; init; }
    public int?               PeriodMonth        { get; init; }
    public int?               PeriodQuarter      { get; init; }
    public DateOnly           PeriodStartDate    { get; init; }
    public DateOnly           PeriodEndDate      { get; init; }
    public DateOnly?          DueDate            { get; init; }
    public string             Status             { get; init; }
    public string?            Arn                { get; init; }
    public DateTime?          FiledOn            { get; init; }
    public string?            FiledBy            { get; init; }
    public decimal            LateFeeAmount      { get; init; }
    public decimal            TaxPayableAmount   { get; init; }
    public string?            Remarks            { get; init; }
    public bool               IsActive           { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two responses holding equal bytes in
    /// separate arrays are not equal.
    /// </summary>
    public byte[]             RowVersion         { get; init; }
}
