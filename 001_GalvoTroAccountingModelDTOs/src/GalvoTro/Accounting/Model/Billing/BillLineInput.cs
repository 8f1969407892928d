namespace GalvoTro.Accounting.Model.Billing;

/// <summary>
/// One line as the invoice screen enters it.
/// </summary>
public sealed record BillLineInput(decimal Quantity, decimal Rate, decimal TaxPercent,
    decimal DiscountPercent = 0m, decimal DiscountAmount = 0m);
