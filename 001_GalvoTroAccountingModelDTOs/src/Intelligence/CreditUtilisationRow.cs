namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>Credit-limit utilisation for one credit-sales customer (snapshot report).</summary>
/// <remarks>
/// <para>Outstanding = invoice receivables less the credit they have already applied. Available = limit − outstanding.
/// Utilisation% is outstanding ÷ limit. Overdue is value on invoices past their due date.
/// AvgDaysOutstanding / OldestDays are ageing versus the as-at date.</para>
/// <para><see cref="Status"/> describes the customer's credit position.</para>
/// </remarks>
public sealed record CreditUtilisationRow
{
    public int CustomerId { get; init; }
    public string Customer { get; init; }
    public decimal CreditLimit { get; init; }
    public decimal Outstanding { get; init; }
    public decimal Overdue { get; init; }
    /// <summary>
    /// Per the remarks this is limit minus outstanding, so it turns negative once a customer is
    /// over limit: a 10,000 limit with 12,500 outstanding gives −2,500.
    /// </summary>
    public decimal Available { get; init; }
    public decimal UtilisationPct { get; init; }
    public int? CreditDays { get; init; }
    public decimal AvgDaysOutstanding { get; init; }
    public decimal OldestDays { get; init; }
    public string Status { get; init; }
}
