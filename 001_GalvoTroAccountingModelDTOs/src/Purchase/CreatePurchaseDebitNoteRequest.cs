/*
 * Immutable, init-only request record that carries the data for creating a purchase debit note:
 * the document header, vendor and original-invoice reference, amount and tax totals, and line
 * items. It holds values only and does no validation or calculation.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record CreatePurchaseDebitNoteRequest
{
    public int? BranchId
    {
        get;
        init;
    }

    public int? FinancialYearId
    {
        get;
        init;
    }

    /// <summary>
    /// The null! default only silences nullable warnings, so this stays null unless set.
    /// </summary>
    public string DocumentNo
    {
        get;
        init;
    } = null!;

    public DateOnly DocumentDate
    {
        get;
        init;
    }

    public int VendorId
    {
        get;
        init;
    }

    public int? OriginalInvoiceId
    {
        get;
        init;
    }

    public string OriginalInvoiceNo
    {
        get;
        init;
    } = null!;

    public string Reason
    {
        get;
        init;
    } = null!;

    public int? PlaceOfSupplyStateId
    {
        get;
        init;
    }

    /// <summary>
    /// Defaults to false when omitted.
    /// </summary>
    public bool IsIntraState
    {
        get;
        init;
    }

    public decimal SubTotal
    {
        get;
        init;
    }

    public decimal TaxableAmount
    {
        get;
        init;
    }

    public decimal TotalCgst
    {
        get;
        init;
    }

    public decimal TotalSgst
    {
        get;
        init;
    }

    public decimal TotalIgst
    {
        get;
        init;
    }

    public decimal TotalCess
    {
        get;
        init;
    }

    /// <summary>
    /// Totals are stored as supplied, and nothing here derives them from the other amounts.
    /// </summary>
    public decimal TotalTaxAmount
    {
        get;
        init;
    }

    public decimal RoundOff
    {
        get;
        init;
    }

    public decimal GrandTotal
    {
        get;
        init;
    }

    public string DocumentStatus
    {
        get;
        init;
    } = null!;

    public IReadOnlyList<CreatePurchaseDebitNoteLineRequest> Lines
    {
        get;
        init;
    } = null!;

    /// <summary>
    /// Lines and LineItems share one element type, and the record does not merge them.
    /// </summary>
    public IReadOnlyList<CreatePurchaseDebitNoteLineRequest> LineItems
    {
        get;
        init;
    } = null!;

    public bool IsActive
    {
        get;
        init;
    }

    public string Remarks
    {
        get;
        init;
    } = null!;
}
