/*
 * Immutable request records carry what is needed to create a payment, plus per-invoice
 * allocations, all set through object initializers. Unset nullable ids stay null, numbers and
 * dates fall back to their type defaults, and collections start empty.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Payment;

/// <summary>
/// Record equality compares the list properties by reference, so two requests holding equal lines
/// in different list instances are not equal.
/// </summary>
public sealed record CreatePaymentRequest
{
    public int? BranchId { get; init; }

    public int? FinancialYearId { get; init; }

    public string? DocumentNo { get; init; }

    public DateOnly DocumentDate { get; init; }

    public string PaymentType { get; init; } = String.Empty;

    public string PaymentDirection { get; init; } = String.Empty;

    public string PartyType { get; init; } = String.Empty;

    public int? CustomerId { get; init; }

    public int? VendorId { get; init; }

    public int? PaymentModeId { get; init; }

    public int? BankAccountId { get; init; }

    public int? CashAccountId { get; init; }

    public int? CurrencyId { get; init; }

    public decimal ExchangeRate { get; init; }

    public decimal Amount { get; init; }

    public string? ReferenceNo { get; init; }

    public string? ChequeNo { get; init; }

    public DateOnly? ChequeDate { get; init; }

    public int? VendorBankDetailId { get; init; }

    public int? CustomerBankDetailId { get; init; }

    public string? TransactionId { get; init; }

    public string? Notes { get; init; }

    /// <summary>
    /// Starts as "Draft" unless the caller supplies another status.
    /// </summary>
    public string DocumentStatus { get; init; } = "Draft";

    public bool IsAdvance { get; init; }

    public bool IsOnAccount { get; init; }

    /// <summary>
    /// Lines and LineItems are separate lists of the same element type, and each instance gets its
    /// own empty list by default.
    /// </summary>
    public IReadOnlyList<CreatePaymentLineRequest> Lines { get; init; } = new List<CreatePaymentLineRequest>();

    public IReadOnlyList<CreatePaymentLineRequest> LineItems { get; init; } = new List<CreatePaymentLineRequest>();

    public IReadOnlyList<PaymentInvoiceAllocationRequest> InvoiceAllocations { get; init; } = new List<PaymentInvoiceAllocationRequest>();

    /// <summary>
    /// Defaults to true, so omitting it gives an active payment.
    /// </summary>
    public bool IsActive { get; init; } = true;

    public string? Remarks { get; init; }

    public string? SourceSystem { get; init; }

    public string? ExternalRefNo { get; init; }
}

public sealed record PaymentInvoiceAllocationRequest
{
    public string? InvoiceType { get; init; }

    /// <summary>
    /// A plain int, so an omitted id reads as zero rather than null.
    /// </summary>
    public int InvoiceId { get; init; }

    public decimal Amount { get; init; }

    public string? Remarks { get; init; }
}
