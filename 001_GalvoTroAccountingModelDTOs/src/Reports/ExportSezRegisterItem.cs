/*
 * Immutable record holding one row of the export or SEZ register, with value-based equality; all
 * nine properties are required and init-only, so each row is built whole in one object
 * initializer.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Row line for the Export or SEZ Register items.
/// </summary>
public sealed record ExportSezRegisterItem
{
    public required int Id { get; init; }

    public required string InvoiceNo { get; init; }

    public required DateOnly InvoiceDate { get; init; }

    public required string CustomerName { get; init; }

    public required string SupplyCategory { get; init; }

    /// <summary>
    /// Kept as given; nothing in this record derives IgstAmount from this flag.
    /// </summary>
    public required bool WithPaymentOfTax { get; init; }

    public required decimal TaxableValue { get; init; }

    public required decimal IgstAmount { get; init; }

    public required decimal InvoiceValue { get; init; }
}
