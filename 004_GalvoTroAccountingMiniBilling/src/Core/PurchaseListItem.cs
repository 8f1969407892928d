/*
 * Immutable positional record holding one purchase's document, vendor, total, balance and
 * cancellation values.
 */
namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Equality is by value, so two items with identical fields compare equal.
/// </summary>
public sealed record PurchaseListItem(
    int Id,
    string DocumentNo,
    DateOnly Date,
    string Vendor,
    string VendorInvoiceNo,
    decimal GrandTotal,
    decimal Balance,
    bool Cancelled);
