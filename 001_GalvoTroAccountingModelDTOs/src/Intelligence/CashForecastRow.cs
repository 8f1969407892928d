/*
 * Immutable record carrying one forecast period's receipts, payments, balances and document
 * counts; its properties are set only during initialization.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public sealed record CashForecastRow
{
    public string Label { get; init; }
    public DateOnly PeriodStart { get; init; }
    public decimal Receipts { get; init; }
    public decimal Payments { get; init; }
    public decimal NetFlow { get; init; }
    public decimal ClosingBalance { get; init; }
    public int ReceiptDocs { get; init; }
    public int PaymentDocs { get; init; }
    /// <summary>
    /// Null unless set.
    /// </summary>
    public string Status { get; init; }
}
