using System;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

// ---------------------------------------------------------------------------
//  8. ORDER CONVERSION
//
//  Sales orders followed from the order date through invoicing: order value,
//  invoiced and pending value, timing and a conversion bucket per order.
// ---------------------------------------------------------------------------
public sealed record OrderConversionRow
{
    /// <summary>
    /// As sealed records, rows compare by value, so two rows with identical fields are equal and
    /// Distinct or set operations will merge them.
    /// </summary>
    public int OrderId { get; init; }
    /// <summary>
    /// The null! initializer only silences the nullable warning, so a row built without setting
    /// this still holds null; every creator must assign each string property.
    /// </summary>
    public string OrderNo { get; init; } = null!;
    public DateOnly OrderDate { get; init; }
    public string Customer { get; init; } = null!;
    public string Status { get; init; } = null!;

    /// <summary>Value of the order.</summary>
    public decimal OrderValue { get; init; }
    /// <summary>Value that has since been invoiced against it.</summary>
    public decimal InvoicedValue { get; init; }
    public decimal PendingValue { get; init; }

    /// <summary>Days from order to first invoice; null if never invoiced.</summary>
    public int? DaysToInvoice { get; init; }
    public int DaysOpen { get; init; }

    /// <summary>Conversion bucket of the order.</summary>
    public string Bucket { get; init; } = null!;
}

// ---------------------------------------------------------------------------
//  9. CROSS-SALE MATRIX
//
//  Pairs of products bought by the same customers, with support, confidence
//  and lift, and a suggestion for cross-selling.
// ---------------------------------------------------------------------------
public sealed record CrossSellRow
{
    /// <summary>
    /// Confidence follows from the counts below: if 20 customers bought both and 50 bought
    /// ProductA, confidence is 20 / 50 = 40%.
    /// </summary>
    public int ProductAId { get; init; }
    public string ProductA { get; init; } = null!;
    public int ProductBId { get; init; }
    public string ProductB { get; init; } = null!;

    /// <summary>Number of customers who bought both products.</summary>
    public int Together { get; init; }
    /// <summary>Total customers who bought ProductA.</summary>
    public int CountA { get; init; }
    /// <summary>Total customers who bought ProductB.</summary>
    public int CountB { get; init; }

    /// <summary>% of customers who bought both A and B.</summary>
    public decimal SupportPct { get; init; }
    /// <summary>Confidence: % of customers who bought A that also bought B.</summary>
    public decimal ConfidencePct { get; init; }
    /// <summary>Lift of B given A.</summary>
    public decimal Lift { get; init; }

    public string Suggestion { get; init; } = null!;
}

// ---------------------------------------------------------------------------
// 10. SALES PERSON PERFORMANCE
//
//  Per-sales-person performance: invoice revenue, margin, invoice volume,
//  discount and target achievement.
// ---------------------------------------------------------------------------
public sealed record SalesPersonPerformanceRow
{
    /// <summary>
    /// This id is nullable, so a row can carry no account id and code reading it must handle null.
    /// </summary>
    public long? UserAccountId { get; init; }
    public string SalesPerson { get; init; } = null!;
    public int Invoices { get; init; }
    public int Customers { get; init; }

    /// <summary>Invoiced revenue.</summary>
    public decimal Revenue { get; init; }
    public decimal GrossProfit { get; init; }
    public decimal MarginPct { get; init; }
    public decimal AvgInvoice { get; init; }
    public decimal DiscountPct { get; init; }

    /// <summary>Sales target.</summary>
    public decimal Target { get; init; }

    /// <summary>Target attainment percentage.</summary>
    public decimal AchievementPct { get; init; }

    /// <summary>Rank within the report.</summary>
    public int Rank { get; init; }
}
