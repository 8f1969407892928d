/*
 * Turns report requests from the mobile app into GET calls against the server's reports API, one
 * method per report. Each method builds a relative URL under api/reports, with its query
 * parameters, through IApiClient.BuildQuery. It then passes that URL to GetPagedAsync for reports
 * that come back as pages of rows, or to GetAsync for reports that come back as one response
 * object. Most list reports share one ReportFilter-to-query mapping in Q, while statements,
 * balances and GST returns build their own parameter sets. The class holds no state besides the
 * injected client.
 */
using System.Globalization;
using GalvoTro.Accounting.Model.DTOs.Reports;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class ReportsHttpService : IReportsHttpService
{
    /// <summary>
    /// The injected client does two jobs for every method: it assembles the query string and it
    /// sends the request.
    /// </summary>
    private readonly IApiClient _api;
    /// <summary>
    /// Prefix for every endpoint built with it; the GST return methods spell out
    /// "api/reports/gst/..." literally, so changing this constant does not move them.
    /// </summary>
    private const string Base = "api/reports";

    /// <summary>
    /// The client is stored as given, with no null check in this constructor.
    /// </summary>
    public ReportsHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// Maps a ReportFilter onto the five shared parameters. The endpoint segment is appended after
    /// Base and a slash, so a segment such as "products/live-stock" yields
    /// "api/reports/products/live-stock". Dates are written as four-digit year, month and day with
    /// the invariant culture, so the text is the same whatever the device's culture or calendar. A
    /// null date or search becomes a null dictionary value, left for BuildQuery to handle. Page and
    /// PageSize are always set.
    /// </summary>
    private string Q(string ep, ReportFilter f) =>
        _api.BuildQuery($"{Base}/{ep}", new Dictionary<string, string?>
        {
            ["fromDate"] = f.FromDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["toDate"] = f.ToDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["search"] = f.Search,
            ["page"] = f.Page.ToString(),
            ["pageSize"] = f.PageSize.ToString()
        });

    /// <summary>
    /// Methods in this group differ only in the endpoint segment and item type passed to Q, so the
    /// segment string alone decides which report the server returns.
    /// </summary>
    public Task<PagedResult<SalesSummaryReportItem>> GetSalesSummaryAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<SalesSummaryReportItem>(Q("sales-summary", f), ct);
    public Task<PagedResult<SalesByCustomerReportItem>> GetSalesByCustomerAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<SalesByCustomerReportItem>(Q("sales-by-customer", f), ct);
    public Task<PagedResult<PurchaseSummaryReportItem>> GetPurchaseSummaryAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<PurchaseSummaryReportItem>(Q("purchase-summary", f), ct);
    public Task<PagedResult<PurchaseByVendorReportItem>> GetPurchaseByVendorAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<PurchaseByVendorReportItem>(Q("purchase-by-vendor", f), ct);
    public Task<PagedResult<StockSummaryReportItem>> GetStockSummaryAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<StockSummaryReportItem>(Q("stock-summary", f), ct);
    public Task<PagedResult<StockMovementReportItem>> GetStockMovementsAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<StockMovementReportItem>(Q("stock-movements", f), ct);
    public Task<PagedResult<TaxSummaryReportItem>> GetTaxSummaryAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<TaxSummaryReportItem>(Q("tax-summary", f), ct);
    public Task<PagedResult<VoucherJournalReportItem>> GetVoucherJournalAsync(ReportFilter f, CancellationToken ct = default) => _api.GetPagedAsync<VoucherJournalReportItem>(Q("voucher-journal", f), ct);

    /// <summary>
    /// Builds its own parameters because it needs ledgerAccountId and has no search term. A null
    /// account id is passed on as a null value, and the statement arrives as a single object rather
    /// than a page of rows.
    /// </summary>
    public Task<ApiResult<LedgerStatementResponse>> GetLedgerStatementAsync(LedgerStatementFilter f, CancellationToken ct = default) =>
        _api.GetAsync<LedgerStatementResponse>(_api.BuildQuery($"{Base}/ledger-statement", new Dictionary<string, string?>
        {
            ["ledgerAccountId"] = f.LedgerAccountId?.ToString(),
            ["fromDate"] = f.FromDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["toDate"] = f.ToDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["page"] = f.Page.ToString(),
            ["pageSize"] = f.PageSize.ToString()
        }), ct);

    /// <summary>
    /// Only the date range is sent, with no paging or search; either bound may be null.
    /// </summary>
    public Task<ApiResult<TrialBalanceResponse>> GetTrialBalanceAsync(DateOnly? fromDate, DateOnly? toDate, CancellationToken ct = default) =>
        _api.GetAsync<TrialBalanceResponse>(_api.BuildQuery($"{Base}/trial-balance", new Dictionary<string, string?>
        {
            ["fromDate"] = fromDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["toDate"] = toDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
        }), ct);

    /// <summary>
    /// Same query shape as the trial balance, differing only in endpoint and response type.
    /// </summary>
    public Task<ApiResult<ProfitAndLossResponse>> GetProfitAndLossAsync(DateOnly? fromDate, DateOnly? toDate, CancellationToken ct = default) =>
        _api.GetAsync<ProfitAndLossResponse>(_api.BuildQuery($"{Base}/profit-and-loss", new Dictionary<string, string?>
        {
            ["fromDate"] = fromDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["toDate"] = toDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
        }), ct);

    /// <summary>
    /// The date is non-nullable here, so asOfDate is always present in the query.
    /// </summary>
    public Task<ApiResult<BalanceSheetResponse>> GetBalanceSheetAsync(DateOnly asOfDate, CancellationToken ct = default) =>
        _api.GetAsync<BalanceSheetResponse>(_api.BuildQuery($"{Base}/balance-sheet", new Dictionary<string, string?>
        {
            ["asOfDate"] = asOfDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
        }), ct);

    /// <summary>
    /// Keys in this dictionary are capitalised, unlike every other endpoint in this class; any
    /// change must keep the names the server binds to. PartyType is sent as the raw string from the
    /// filter.
    /// </summary>
    public Task<ApiResult<PartyStatementResponse>> GetPartyStatementAsync(PartyStatementFilter f, CancellationToken ct = default) =>
        _api.GetAsync<PartyStatementResponse>(_api.BuildQuery($"{Base}/party-statement", new Dictionary<string, string?>
        {
            ["PartyType"] = f.PartyType,
            ["PartyId"] = f.PartyId?.ToString(),
            ["FromDate"] = f.FromDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["ToDate"] = f.ToDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["Page"] = f.Page.ToString(),
            ["PageSize"] = f.PageSize.ToString()
        }), ct);

    /// <summary>
    /// Receivables and payables share OutstandingReportItem and are told apart only by the endpoint
    /// segment.
    /// </summary>
    public Task<PagedResult<OutstandingReportItem>> GetReceivableOutstandingAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<OutstandingReportItem>(Q("receivable-outstanding", f), ct);

    public Task<PagedResult<OutstandingReportItem>> GetPayableOutstandingAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<OutstandingReportItem>(Q("payable-outstanding", f), ct);

    public Task<PagedResult<SalesRegisterReportItem>> GetSalesRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<SalesRegisterReportItem>(Q("sales-register", f), ct);

    public Task<PagedResult<PurchaseRegisterReportItem>> GetPurchaseRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<PurchaseRegisterReportItem>(Q("purchase-register", f), ct);

    /// <summary>
    /// Reuses Q for its parameters but reads one CashBookResponse through GetAsync, so page and
    /// pageSize still go on the query even though the result is not a PagedResult.
    /// </summary>
    public Task<ApiResult<CashBookResponse>> GetCashBookAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetAsync<CashBookResponse>(Q("cash-book", f), ct);

    /// <summary>
    /// Cannot use Q, because Q's parameter set is fixed. It repeats Q's five keys with the same
    /// date formatting and adds bankAccountId, which is always sent since it is a non-nullable int.
    /// </summary>
    public Task<ApiResult<BankBookResponse>> GetBankBookAsync(int bankAccountId, ReportFilter f, CancellationToken ct = default) =>
        _api.GetAsync<BankBookResponse>(_api.BuildQuery($"{Base}/bank-book", new Dictionary<string, string?>
        {
            ["bankAccountId"] = bankAccountId.ToString(),
            ["fromDate"] = f.FromDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["toDate"] = f.ToDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["search"] = f.Search,
            ["page"] = f.Page.ToString(),
            ["pageSize"] = f.PageSize.ToString()
        }), ct);

    /// <summary>
    /// Sends only the account and a single as-of date, both non-nullable, so both are always in the
    /// query; there is no paging.
    /// </summary>
    public Task<ApiResult<BankReconciliationStatementResponse>> GetBankReconciliationStatementAsync(int bankAccountId, DateOnly asOfDate, CancellationToken ct = default) =>
        _api.GetAsync<BankReconciliationStatementResponse>(_api.BuildQuery($"{Base}/bank-reconciliation-statement", new Dictionary<string, string?>
        {
            ["bankAccountId"]    = bankAccountId.ToString(),
            ["asOfDate"]         = asOfDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
        }), ct);

    public Task<PagedResult<FinancePositionReportItem>> GetFinancePositionAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<FinancePositionReportItem>(Q("finance-position", f), ct);

    public Task<PagedResult<FundFlowReportItem>> GetFundFlowAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<FundFlowReportItem>(Q("fund-flow", f), ct);

    /// <summary>
    /// The product reports live one level deeper, under products/, reached by putting the slash
    /// inside the segment given to Q.
    /// </summary>
    public Task<PagedResult<UnconfiguredProductReportItem>> GetUnconfiguredProductsAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<UnconfiguredProductReportItem>(Q("products/unconfigured", f), ct);

    public Task<PagedResult<OutOfStockReportItem>> GetOutOfStockAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<OutOfStockReportItem>(Q("products/out-of-stock", f), ct);

    public Task<PagedResult<StockAlertReportItem>> GetStockAlertsAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<StockAlertReportItem>(Q("products/stock-alerts", f), ct);

    public Task<PagedResult<LiveStockReportItem>> GetLiveStockAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<LiveStockReportItem>(Q("products/live-stock", f), ct);

    public Task<PagedResult<ReservedStockReportItem>> GetReservedStockAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<ReservedStockReportItem>(Q("products/reserved-stock", f), ct);

    // ── GST Reports ───────────────────────────────────────────────────────

    public Task<ApiResult<Gstr1Response>> GetGstr1Async(DateOnly fromDate, DateOnly toDate, CancellationToken ct = default) =>
        _api.GetAsync<Gstr1Response>(_api.BuildQuery($"api/reports/gst/gstr1", new Dictionary<string, string?>
        {
            ["fromDate"] = fromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["toDate"] = toDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
        }), ct);

    /// <summary>
    /// Takes non-nullable dates, so both bounds are always sent, and uses a literal path rather
    /// than Base.
    /// </summary>
    public Task<ApiResult<Gstr3bResponse>> GetGstr3bAsync(DateOnly fromDate, DateOnly toDate, CancellationToken ct = default) =>
        _api.GetAsync<Gstr3bResponse>(_api.BuildQuery($"api/reports/gst/gstr3b", new Dictionary<string, string?>
        {
            ["fromDate"] = fromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["toDate"] = toDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
        }), ct);

    /// <summary>
    /// GST registers go through Q with a "gst/" segment, so they do resolve under Base, unlike the
    /// GST return methods that use literal paths.
    /// </summary>
    public Task<PagedResult<RcmRegisterItem>> GetRcmRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<RcmRegisterItem>(Q("gst/rcm-register", f), ct);

    public Task<PagedResult<ExportSezRegisterItem>> GetExportSezRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<ExportSezRegisterItem>(Q("gst/export-sez-register", f), ct);

    public Task<PagedResult<CreditDebitNoteRegisterItem>> GetCreditDebitNoteRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<CreditDebitNoteRegisterItem>(Q("gst/credit-debit-note-register", f), ct);

    public Task<PagedResult<EwayBillRegisterItem>> GetEwayBillRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<EwayBillRegisterItem>(Q("gst/eway-bill-register", f), ct);

    public Task<PagedResult<EInvoiceRegisterItem>> GetEInvoiceRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<EInvoiceRegisterItem>(Q("gst/einvoice-register", f), ct);

    public Task<PagedResult<ItcRegisterItem>> GetItcRegisterAsync(ReportFilter f, CancellationToken ct = default) =>
        _api.GetPagedAsync<ItcRegisterItem>(Q("gst/itc-register", f), ct);

    /// <summary>
    /// Annual returns are keyed by a financial year id instead of a date range, and the response is
    /// a single object.
    /// </summary>
    public Task<ApiResult<Gstr9Response>> GetGstr9Async(int financialYearId, CancellationToken ct = default) =>
        _api.GetAsync<Gstr9Response>(_api.BuildQuery("api/reports/gst/gstr9", new Dictionary<string, string?>
        {
            ["financialYearId"] = financialYearId.ToString()
        }), ct);

    /// <summary>
    /// Same query as GetGstr9Async, with only the endpoint and response type changed.
    /// </summary>
    public Task<ApiResult<Gstr9cResponse>> GetGstr9cAsync(int financialYearId, CancellationToken ct = default) =>
        _api.GetAsync<Gstr9cResponse>(_api.BuildQuery("api/reports/gst/gstr9c", new Dictionary<string, string?>
        {
            ["financialYearId"] = financialYearId.ToString()
        }), ct);
}
