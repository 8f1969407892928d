/*
 * Immutable value record bundling an order's number, billing time, customer, payment mode, totals
 * and cancellation flag.
 */
namespace GalvoTro.Accounting.MiniBilling.Core;

public sealed record OrderListItem(
    int Id,
    string DocumentNo,
    DateTime BilledAt,
    string Customer,
    string Phone,
    string PaymentMode,
    decimal GrandTotal,
    decimal Balance,
    bool Cancelled);
