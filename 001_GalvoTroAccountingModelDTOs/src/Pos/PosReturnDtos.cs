/*
 * Immutable request and response records for returning lines of a POS bill or voiding the bill,
 * and for reporting the outcome. A return request names bill lines by number with quantities, plus
 * a refund mode that defaults to "Cash". The response carries the bill, company, counter and
 * customer details with receipt lines, totals and the refunds paid per mode.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Pos;

public sealed record PosReturnLineRequest
{
    public int LineNo { get; init; }
    public decimal Quantity { get; init; }
}

public sealed record CreatePosReturnRequest
{
    public string? ClientRequestId { get; init; }
    public string? Reason { get; init; }
    public string RefundMode { get; init; } = "Cash";
    /// <summary>
    /// Defaults to an empty list, so a request built without lines still has a non-null collection.
    /// </summary>
    public IReadOnlyList<PosReturnLineRequest> Lines { get; init; } = [];
}

public sealed record VoidPosBillRequest
{
    public string? ClientRequestId { get; init; }
    /// <summary>
    /// Defaults to an empty string rather than null, unlike the optional reason on a return
    /// request.
    /// </summary>
    public string Reason { get; init; } = "";
}

public sealed record PosReturnRefundDto
{
    public string Mode { get; init; } = "";
    public decimal Amount { get; init; }
}

public sealed record PosReturnResponse
{
    public int ReturnId { get; init; }
    public string ReturnNo { get; init; } = "";
    public int PosBillId { get; init; }
    public string BillNo { get; init; } = "";
    public string BillStatus { get; init; } = "";
    public bool IsVoid { get; init; }
    public string? Reason { get; init; }
    public DateTime ReturnDate { get; init; }
    public string CompanyName { get; init; } = "";
    public string? CompanyAddress { get; init; }
    public string? CompanyPhone { get; init; }
    public string? CompanyGstin { get; init; }
    public string CounterCode { get; init; } = "";
    public string? CashierName { get; init; }
    public string CustomerName { get; init; } = "";
    public IReadOnlyList<PosReceiptLine> Lines { get; init; } = [];
    public decimal Taxable { get; init; }
    public decimal Tax { get; init; }
    public decimal Amount { get; init; }
    public decimal RefundAmount { get; init; }
    public IReadOnlyList<PosReturnRefundDto> Refunds { get; init; } = [];
}
