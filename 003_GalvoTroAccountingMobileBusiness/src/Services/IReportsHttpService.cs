/*
 * Declares the asynchronous contract the app uses to fetch reports, covering listings, accounting
 * and party statements, cash and bank books, stock status and statutory returns. Row-style reports
 * return a PagedResult of a per-report item type, while statement-style reports return an
 * ApiResult that wraps a single response object. Most methods take the shared ReportFilter. The
 * rest take a dedicated filter, explicit dates, a bank account id or a financial year id, and
 * every method accepts a CancellationToken that defaults to none.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Reports;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IReportsHttpService
{
    /// <summary>
    /// These eight listings share one ReportFilter type, so a caller can build a filter once and
    /// pass it to any of them; only the item type inside the PagedResult changes from report to
    /// report.
    /// </summary>
    Task<PagedResult<SalesSummaryReportItem>> GetSalesSummaryAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<SalesByCustomerReportItem>> GetSalesByCustomerAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<PurchaseSummaryReportItem>> GetPurchaseSummaryAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<PurchaseByVendorReportItem>> GetPurchaseByVendorAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<StockSummaryReportItem>> GetStockSummaryAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<StockMovementReportItem>> GetStockMovementsAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<TaxSummaryReportItem>> GetTaxSummaryAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<VoucherJournalReportItem>> GetVoucherJournalAsync(ReportFilter filter, CancellationToken ct = default);

    // Accounting statements
    Task<ApiResult<LedgerStatementResponse>> GetLedgerStatementAsync(LedgerStatementFilter filter, CancellationToken ct = default);
    /// <summary>
    /// Both dates are nullable here and on the profit and loss call, so a caller may leave either
    /// bound unset; what a null bound means is decided by the implementation, not by this contract.
    /// </summary>
    Task<ApiResult<TrialBalanceResponse>> GetTrialBalanceAsync(DateOnly? fromDate, DateOnly? toDate, CancellationToken ct = default);
    Task<ApiResult<ProfitAndLossResponse>> GetProfitAndLossAsync(DateOnly? fromDate, DateOnly? toDate, CancellationToken ct = default);
    /// <summary>
    /// The balance sheet is a point-in-time statement, so it takes one required date instead of a
    /// range.
    /// </summary>
    Task<ApiResult<BalanceSheetResponse>> GetBalanceSheetAsync(DateOnly asOfDate, CancellationToken ct = default);

    // Party statements, outstanding and registers
    Task<ApiResult<PartyStatementResponse>> GetPartyStatementAsync(PartyStatementFilter filter, CancellationToken ct = default);
    /// <summary>
    /// Receivable and payable outstanding return the same OutstandingReportItem type; which side is
    /// reported depends only on the method called, not on anything in the filter.
    /// </summary>
    Task<PagedResult<OutstandingReportItem>> GetReceivableOutstandingAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<OutstandingReportItem>> GetPayableOutstandingAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<SalesRegisterReportItem>> GetSalesRegisterAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<PurchaseRegisterReportItem>> GetPurchaseRegisterAsync(ReportFilter filter, CancellationToken ct = default);

    // Cash, bank and fund statements
    Task<ApiResult<CashBookResponse>> GetCashBookAsync(ReportFilter filter, CancellationToken ct = default);
    /// <summary>
    /// The bank book and reconciliation calls take the bank account id as a separate int argument
    /// outside the filter, and the reconciliation call replaces the range with a single as-of date.
    /// </summary>
    Task<ApiResult<BankBookResponse>> GetBankBookAsync(int bankAccountId, ReportFilter filter, CancellationToken ct = default);
    Task<ApiResult<BankReconciliationStatementResponse>> GetBankReconciliationStatementAsync(int bankAccountId, DateOnly asOfDate, CancellationToken ct = default);
    Task<PagedResult<FinancePositionReportItem>> GetFinancePositionAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<FundFlowReportItem>> GetFundFlowAsync(ReportFilter filter, CancellationToken ct = default);

    // Stock status
    Task<PagedResult<UnconfiguredProductReportItem>> GetUnconfiguredProductsAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<OutOfStockReportItem>> GetOutOfStockAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<StockAlertReportItem>> GetStockAlertsAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<LiveStockReportItem>> GetLiveStockAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<ReservedStockReportItem>> GetReservedStockAsync(ReportFilter filter, CancellationToken ct = default);

    // Statutory
    Task<ApiResult<Gstr1Response>> GetGstr1Async(DateOnly fromDate, DateOnly toDate, CancellationToken ct = default);
    /// <summary>
    /// Unlike the trial balance, GSTR-1 and GSTR-3B both require non-nullable from and to dates.
    /// </summary>
    Task<ApiResult<Gstr3bResponse>> GetGstr3bAsync(DateOnly fromDate, DateOnly toDate, CancellationToken ct = default);
    Task<PagedResult<RcmRegisterItem>> GetRcmRegisterAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<ExportSezRegisterItem>> GetExportSezRegisterAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<CreditDebitNoteRegisterItem>> GetCreditDebitNoteRegisterAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<EwayBillRegisterItem>> GetEwayBillRegisterAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<EInvoiceRegisterItem>> GetEInvoiceRegisterAsync(ReportFilter filter, CancellationToken ct = default);
    Task<PagedResult<ItcRegisterItem>> GetItcRegisterAsync(ReportFilter filter, CancellationToken ct = default);
    /// <summary>
    /// The annual GSTR-9 and GSTR-9C returns are selected by financial year id rather than by a
    /// date range or a filter.
    /// </summary>
    Task<ApiResult<Gstr9Response>> GetGstr9Async(int financialYearId, CancellationToken ct = default);
    Task<ApiResult<Gstr9cResponse>> GetGstr9cAsync(int financialYearId, CancellationToken ct = default);
}
