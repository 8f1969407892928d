/*
 * Positional record bundling two counts and two decimal amounts as one immutable value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record InvoiceBookSummary(int Count, decimal Billed, decimal Outstanding, int Unposted);
