/*
 * Declares the asynchronous operations the mobile business app uses for banking data: bank and
 * cash accounts, bank transactions, reconciliation, statement imports and their lines, cash-bank
 * links and fund transfers. Paged lists come back as a bare PagedResult. Single-record reads,
 * writes and actions come wrapped in ApiResult, and deletes carry only an object? payload. The
 * statement import calls share one importId across their steps. Every member accepts an optional
 * CancellationToken.
 */
using System.Net.Http.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Banking;
using UpdateBankAccountRequest = GalvoTro.Accounting.Model.DTOs.Accounting.UpdateBankAccountRequest;
using Microsoft.AspNetCore.Components.Forms;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The list methods take an optional search string and default to page 1 with 20 items per page.
/// They return PagedResult directly, so callers read items from it without unwrapping an ApiResult.
/// </summary>
public interface IBankingHttpService
{
    // ── BankAccounts ──────────────────────────────────────────────
    Task<PagedResult<BankAccountListItem>> GetBankAccountsAsync(
        string? search = null, int page = 1, int pageSize = 20,
        CancellationToken ct = default);

    Task<ApiResult<BankAccountResponse?>> GetBankAccountAsync(
        int id, CancellationToken ct = default);

    Task<ApiResult<BankAccountResponse?>> CreateBankAccountAsync(
        CreateBankAccountRequest req, CancellationToken ct = default);

    /// <summary>
    /// UpdateBankAccountRequest resolves through the file's using alias to the Accounting DTO
    /// namespace, not the Banking namespace that supplies the create and opening-balance requests.
    /// </summary>
    Task<ApiResult<BankAccountResponse?>> UpdateBankAccountAsync(
        int id, UpdateBankAccountRequest req, CancellationToken ct = default);

    /// <summary>
    /// Deletes return ApiResult&lt;object?&gt; with no typed body, so the result wrapper itself is
    /// all the caller gets back.
    /// </summary>
    Task<ApiResult<object?>> DeleteBankAccountAsync(
        int id, CancellationToken ct = default);

    /// <summary>
    /// Setting an opening balance is a separate call from update and returns the full account
    /// response, which the caller can use in place of its current copy.
    /// </summary>
    Task<ApiResult<BankAccountResponse?>> SetBankOpeningBalanceAsync(
        int id, SetBankOpeningBalanceRequest req, CancellationToken ct = default);

    // Server-computed statement balance + account for a statement import.
    Task<ApiResult<StatementBalanceInfo?>> GetStatementBalanceAsync(
        int importId, CancellationToken ct = default);

    // ── BankTransactions ─────────────────────────────────────────
    Task<PagedResult<BankTransactionListItem>> GetBankTransactionsAsync(
        string? search = null, int page = 1, int pageSize = 20,
        CancellationToken ct = default);

    /// <summary>
    /// Bank transaction ids are long, unlike the int ids of accounts, transfers and reconciliation
    /// entries; the reconcile, unreconcile and manual-match calls take the same long type.
    /// </summary>
    Task<ApiResult<BankTransactionResponse?>> GetBankTransactionAsync(
        long id, CancellationToken ct = default);

    Task<ApiResult<BankTransactionResponse?>> CreateBankTransactionAsync(
        CreateBankTransactionRequest req, CancellationToken ct = default);

    Task<ApiResult<BankTransactionResponse?>> UpdateBankTransactionAsync(
        long id, UpdateBankTransactionRequest req, CancellationToken ct = default);

    Task<ApiResult<object?>> DeleteBankTransactionAsync(
        long id, CancellationToken ct = default);

    // ── BankReconciliationEntries ─────────────────────────────────
    Task<PagedResult<BankReconciliationEntryListItem>> GetReconciliationEntriesAsync(
        string? search = null, int page = 1, int pageSize = 20,
        CancellationToken ct = default);

    /// <summary>
    /// Reconciliation entries have only list, create and delete here, with no get-by-id or update.
    /// </summary>
    Task<ApiResult<BankReconciliationEntryResponse?>> CreateReconciliationEntryAsync(
        CreateBankReconciliationEntryRequest req, CancellationToken ct = default);

    Task<ApiResult<object?>> DeleteReconciliationEntryAsync(
        int id, CancellationToken ct = default);

    // ── Statement reconciliation ──────────────────────────────────
    Task<ApiResult<List<UnreconciledBankTransactionItem>?>> GetUnreconciledBankTransactionsAsync(
        int bankAccountId, CancellationToken ct = default);

    /// <summary>
    /// Unreconciled transactions come as one unpaged list for a single bank account, and
    /// reconciling one returns a reconciliation entry response rather than the transaction.
    /// </summary>
    Task<ApiResult<BankReconciliationEntryResponse?>> ReconcileBankTransactionAsync(
        long bankTransactionId, ReconcileBankTransactionRequest req, CancellationToken ct = default);

    Task<ApiResult<object?>> UnreconcileBankTransactionAsync(
        long bankTransactionId, CancellationToken ct = default);

    // ── BankStatementImports & Lines ──────────────────────────────
    Task<ApiResult<BankStatementImportResponse?>> UploadBankStatementAsync(
        IBrowserFile file, string? password = null, CancellationToken ct = default);

    /// <summary>
    /// Upload takes the browser-selected IBrowserFile and an optional password, and reading accepts
    /// its own optional password. Upload, mapping, reading and cleanup each return the import
    /// response, giving the caller the import's current state after every step.
    /// </summary>
    Task<ApiResult<BankStatementImportResponse?>> MapStatementBankAccountAsync(
        int importId, MapStatementBankAccountRequest request, CancellationToken ct = default);

    Task<ApiResult<BankStatementImportResponse?>> ReadBankStatementAsync(
        int importId, string? password = null, CancellationToken ct = default);

    Task<ApiResult<BankStatementImportResponse?>> CleanupBankStatementAsync(
        int importId, CancellationToken ct = default);

    /// <summary>
    /// Imports are narrowed by an optional nullable bank account id rather than by search text.
    /// </summary>
    Task<PagedResult<BankStatementImportListItem>> GetBankStatementImportsAsync(
        int? bankAccountId = null, int page = 1, int pageSize = 20,
        CancellationToken ct = default);

    /// <summary>
    /// Statement lines come as a full nullable list, not paged, optionally narrowed by a
    /// matchStatus string.
    /// </summary>
    Task<ApiResult<List<BankStatementLineItem>?>> GetBankStatementLinesAsync(
        int importId, string? matchStatus = null, CancellationToken ct = default);

    Task<ApiResult<BankStatementLineItem?>> RecheckBankStatementLineAsync(
        int lineId, CancellationToken ct = default);

    Task<ApiResult<BankStatementLineItem?>> ReviewBankStatementLineAsync(
        int lineId, ReviewBankStatementLineRequest request, CancellationToken ct = default);

    /// <summary>
    /// Auto-matching returns only an int in its ApiResult, so callers that want the updated lines
    /// fetch them again with GetBankStatementLinesAsync.
    /// </summary>
    Task<ApiResult<int>> AutoMatchStatementImportAsync(
        int importId, CancellationToken ct = default);

    Task<ApiResult<object?>> ManualMatchStatementLineAsync(
        int lineId, long bankTransactionId, CancellationToken ct = default);

    Task<ApiResult<object?>> IgnoreStatementLineAsync(
        int lineId, CancellationToken ct = default);

    // ── Cash (till) accounts ──────────────────────────────────────
    Task<PagedResult<CashAccountListItem>> GetCashAccountsAsync(
        string? search = null, int page = 1, int pageSize = 20,
        CancellationToken ct = default);

    Task<ApiResult<CashAccountResponse?>> GetCashAccountAsync(
        int id, CancellationToken ct = default);

    Task<ApiResult<CashAccountResponse?>> CreateCashAccountAsync(
        CreateCashAccountRequest req, CancellationToken ct = default);

    Task<ApiResult<CashAccountResponse?>> UpdateCashAccountAsync(
        int id, UpdateCashAccountRequest req, CancellationToken ct = default);

    Task<ApiResult<object?>> DeleteCashAccountAsync(
        int id, CancellationToken ct = default);

    // ── CashBankAccounts ──────────────────────────────────────────
    Task<PagedResult<CashBankAccountListItem>> GetCashBankAccountsAsync(
        string? search = null, int page = 1, int pageSize = 20,
        CancellationToken ct = default);

    /// <summary>
    /// Cash-bank links, like reconciliation entries, offer only list, create and delete.
    /// </summary>
    Task<ApiResult<CashBankAccountResponse?>> CreateCashBankAccountAsync(
        CreateCashBankAccountRequest req, CancellationToken ct = default);

    Task<ApiResult<object?>> DeleteCashBankAccountAsync(
        int id, CancellationToken ct = default);

    // ── FundTransfers ─────────────────────────────────────────────
    Task<PagedResult<FundTransferListItem>> GetFundTransfersAsync(
        string? search = null, int page = 1, int pageSize = 20,
        CancellationToken ct = default);

    Task<ApiResult<FundTransferResponse?>> GetFundTransferAsync(
        int id, CancellationToken ct = default);

    Task<ApiResult<FundTransferResponse?>> CreateFundTransferAsync(
        CreateFundTransferRequest req, CancellationToken ct = default);

    Task<ApiResult<FundTransferResponse?>> UpdateFundTransferAsync(
        int id, UpdateFundTransferRequest req, CancellationToken ct = default);

    Task<ApiResult<object?>> DeleteFundTransferAsync(
        int id, CancellationToken ct = default);
}
