/*
 * Wraps the banking REST endpoints under api/banking in typed calls. Each method turns its
 * arguments into one route, query string or request body and hands it to the shared IApiClient,
 * which sends the request and wraps the reply. List endpoints go through GetPagedAsync and return
 * a PagedResult. Single-record reads and writes return an ApiResult whose payload can be null. The
 * class holds no state besides the client, so calls are independent, and any order among upload,
 * mapping, reading, matching and cleanup of a statement import is up to the caller and the server.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Banking;
using UpdateBankAccountRequest = GalvoTro.Accounting.Model.DTOs.Accounting.UpdateBankAccountRequest;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http.Headers;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Only relative routes are built here; the injected IApiClient turns them into actual requests.
/// </summary>
public sealed class BankingHttpService : IBankingHttpService
{
    private readonly IApiClient _api;
    /// <summary>
    /// Prefix for most routes, but Q and the Create and upload methods spell out the same
    /// "api/banking" text directly, so changing the prefix means editing those literals too.
    /// </summary>
    private const string Base = "api/banking";

    public BankingHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// Builds a paged list URL from an endpoint segment: Q("bank-accounts", "acme", 2, 20) passes
    /// api/banking/bank-accounts with search "acme", page "2" and pageSize "20" to BuildQuery.
    /// Search may be null, and how a null entry is encoded is up to BuildQuery.
    /// </summary>
    private string Q(string ep, string? search, int page, int pageSize)
        => _api.BuildQuery($"api/banking/{ep}", new() { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() });

    // Bank Accounts
    public Task<PagedResult<BankAccountListItem>> GetBankAccountsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<BankAccountListItem>(Q("bank-accounts", search, page, pageSize), ct);
    /// <summary>
    /// Ids go straight into the route; bank accounts, reconciliation entries, cash accounts and
    /// fund transfers use int ids, while bank transactions use long.
    /// </summary>
    public Task<ApiResult<BankAccountResponse?>> GetBankAccountAsync(int id, CancellationToken ct)
        => _api.GetAsync<BankAccountResponse>($"{Base}/bank-accounts/{id}", ct);
    public Task<ApiResult<BankAccountResponse?>> CreateBankAccountAsync(CreateBankAccountRequest req, CancellationToken ct)
        => _api.PostAsync<BankAccountResponse>("api/banking/bank-accounts", req, ct);
    public Task<ApiResult<BankAccountResponse?>> UpdateBankAccountAsync(int id, UpdateBankAccountRequest req, CancellationToken ct)
        => _api.PutAsync<BankAccountResponse>($"{Base}/bank-accounts/{id}", req, ct);
    /// <summary>
    /// The opening balance is written through its own opening-balance sub-route with a separate
    /// request type, and the reply is read as a BankAccountResponse.
    /// </summary>
    public Task<ApiResult<BankAccountResponse?>> SetBankOpeningBalanceAsync(int id, SetBankOpeningBalanceRequest req, CancellationToken ct)
        => _api.PutAsync<BankAccountResponse>($"{Base}/bank-accounts/{id}/opening-balance", req, ct);
    /// <summary>
    /// Keyed by statement import id, not bank account id, although it sits with the account calls.
    /// </summary>
    public Task<ApiResult<StatementBalanceInfo?>> GetStatementBalanceAsync(int importId, CancellationToken ct)
        => _api.GetAsync<StatementBalanceInfo>($"{Base}/statement-imports/{importId}/balance", ct);
    /// <summary>
    /// Delete replies are typed as object, so only the ApiResult outcome carries meaning here.
    /// </summary>
    public Task<ApiResult<object?>> DeleteBankAccountAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/bank-accounts/{id}", ct);

    // Bank Transactions
    public Task<PagedResult<BankTransactionListItem>> GetBankTransactionsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<BankTransactionListItem>(Q("bank-transactions", search, page, pageSize), ct);
    public Task<ApiResult<BankTransactionResponse?>> GetBankTransactionAsync(long id, CancellationToken ct)
        => _api.GetAsync<BankTransactionResponse>($"{Base}/bank-transactions/{id}", ct);
    public Task<ApiResult<BankTransactionResponse?>> CreateBankTransactionAsync(CreateBankTransactionRequest req, CancellationToken ct)
        => _api.PostAsync<BankTransactionResponse>("api/banking/bank-transactions", req, ct);
    public Task<ApiResult<BankTransactionResponse?>> UpdateBankTransactionAsync(long id, UpdateBankTransactionRequest req, CancellationToken ct)
        => _api.PutAsync<BankTransactionResponse>($"{Base}/bank-transactions/{id}", req, ct);
    public Task<ApiResult<object?>> DeleteBankTransactionAsync(long id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/bank-transactions/{id}", ct);

    // Reconciliation
    public Task<PagedResult<BankReconciliationEntryListItem>> GetReconciliationEntriesAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<BankReconciliationEntryListItem>(Q("reconciliation-entries", search, page, pageSize), ct);
    public Task<ApiResult<BankReconciliationEntryResponse?>> CreateReconciliationEntryAsync(CreateBankReconciliationEntryRequest req, CancellationToken ct)
        => _api.PostAsync<BankReconciliationEntryResponse>("api/banking/reconciliation-entries", req, ct);
    public Task<ApiResult<object?>> DeleteReconciliationEntryAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/reconciliation-entries/{id}", ct);

    // Per-transaction reconciliation
    public Task<ApiResult<List<UnreconciledBankTransactionItem>?>> GetUnreconciledBankTransactionsAsync(int bankAccountId, CancellationToken ct)
        => _api.GetAsync<List<UnreconciledBankTransactionItem>>($"{Base}/bank-accounts/{bankAccountId}/unreconciled-transactions", ct);
    /// <summary>
    /// Posts to the transaction's own reconcile route and reads the reply as a reconciliation
    /// entry.
    /// </summary>
    public Task<ApiResult<BankReconciliationEntryResponse?>> ReconcileBankTransactionAsync(long bankTransactionId, ReconcileBankTransactionRequest req, CancellationToken ct)
        => _api.PostAsync<BankReconciliationEntryResponse>($"{Base}/bank-transactions/{bankTransactionId}/reconcile", req, ct);
    /// <summary>
    /// Sends a POST with a null body, so the transaction id in the route is the only input.
    /// </summary>
    public Task<ApiResult<object?>> UnreconcileBankTransactionAsync(long bankTransactionId, CancellationToken ct)
        => _api.PostAsync<object>($"{Base}/bank-transactions/{bankTransactionId}/unreconcile", null, ct);

    /// <summary>
    /// Sends a browser-picked statement file as multipart form data, with a "file" part and, when
    /// given, a "password" part.
    /// </summary>
    public async Task<ApiResult<BankStatementImportResponse?>> UploadBankStatementAsync(IBrowserFile file, string? password, CancellationToken ct)
    {
        // Disposing the multipart content after the await also disposes the StreamContent added to
        // it and the file stream it wraps, so the stream lives as long as the request.
        using var content = new MultipartFormDataContent();
        // Caps reading at 10485760 bytes (10 × 1024 × 1024, 10 MiB); OpenReadStream rejects files
        // larger than this.
        var stream = file.OpenReadStream(10485760L, ct);
        var fileContent = new StreamContent(stream);
        // Browsers may report an empty content type; the part then falls back to text/csv, so a
        // file with no reported type is labelled as CSV.
        fileContent.Headers.ContentType = new MediaTypeHeaderValue(
            string.IsNullOrWhiteSpace(file.ContentType) ? "text/csv" : file.ContentType);

        content.Add(fileContent, "file", file.Name);

        // A null or whitespace-only password is left out entirely rather than sent as an empty
        // field.
        if (!string.IsNullOrWhiteSpace(password))
            content.Add(new StringContent(password), "password");

        return await _api.PostMultipartAsync<BankStatementImportResponse>("api/banking/statement-imports", content, ct);
    }
    /// <summary>
    /// Attaches an uploaded import to a bank account; the reply is read as the import record.
    /// </summary>
    public Task<ApiResult<BankStatementImportResponse?>> MapStatementBankAccountAsync(
        int importId,
        MapStatementBankAccountRequest request,
        CancellationToken ct)
        => _api.PutAsync<BankStatementImportResponse>($"{Base}/statement-imports/{importId}/bank-account", request, ct);

    /// <summary>
    /// Unlike the upload, reading sends the password as a property of a ReadBankStatementRequest
    /// body, and a null password is still passed into that property.
    /// </summary>
    public Task<ApiResult<BankStatementImportResponse?>> ReadBankStatementAsync(int importId, string? password, CancellationToken ct)
        => _api.PostAsync<BankStatementImportResponse>($"{Base}/statement-imports/{importId}/read", new ReadBankStatementRequest { Password = password }, ct);

    /// <summary>
    /// Cleanup takes only the import id and posts no body.
    /// </summary>
    public Task<ApiResult<BankStatementImportResponse?>> CleanupBankStatementAsync(int importId, CancellationToken ct)
        => _api.PostAsync<BankStatementImportResponse>($"{Base}/statement-imports/{importId}/cleanup", null, ct);

    /// <summary>
    /// Filters by account instead of search text; bankAccountId is null when no account filter is
    /// wanted, and that null entry is passed on to BuildQuery.
    /// </summary>
    public Task<PagedResult<BankStatementImportListItem>> GetBankStatementImportsAsync(
        int? bankAccountId,
        int page,
        int pageSize,
        CancellationToken ct)
        => _api.GetPagedAsync<BankStatementImportListItem>(
            _api.BuildQuery($"{Base}/statement-imports", new()
            {
                ["bankAccountId"] = bankAccountId?.ToString(),
                ["page"] = page.ToString(),
                ["pageSize"] = pageSize.ToString()
            }),
            ct);

    /// <summary>
    /// Returns all lines of one import as a single list with no paging; matchStatus, when given, is
    /// added as a query filter.
    /// </summary>
    public Task<ApiResult<List<BankStatementLineItem>?>> GetBankStatementLinesAsync(
        int importId,
        string? matchStatus,
        CancellationToken ct)
        => _api.GetAsync<List<BankStatementLineItem>>(
            _api.BuildQuery($"{Base}/statement-imports/{importId}/lines", new()
            {
                ["matchStatus"] = matchStatus
            }),
            ct);

    public Task<ApiResult<BankStatementLineItem?>> RecheckBankStatementLineAsync(int lineId, CancellationToken ct)
        => _api.PostAsync<BankStatementLineItem>($"{Base}/statement-lines/{lineId}/recheck", null, ct);

    /// <summary>
    /// Review uses PUT with a request body, while recheck, match and ignore use POST on sibling
    /// routes under the same line id.
    /// </summary>
    public Task<ApiResult<BankStatementLineItem?>> ReviewBankStatementLineAsync(
        int lineId,
        ReviewBankStatementLineRequest request,
        CancellationToken ct)
        => _api.PutAsync<BankStatementLineItem>($"{Base}/statement-lines/{lineId}/review", request, ct);

    /// <summary>
    /// The reply payload type is plain int rather than a nullable type, unlike the other calls
    /// here.
    /// </summary>
    public Task<ApiResult<int>> AutoMatchStatementImportAsync(int importId, CancellationToken ct)
        => _api.PostAsync<int>($"{Base}/statement-imports/{importId}/auto-match", null, ct);

    /// <summary>
    /// Links a statement line to an existing bank transaction; only the transaction id goes in the
    /// body.
    /// </summary>
    public Task<ApiResult<object?>> ManualMatchStatementLineAsync(int lineId, long bankTransactionId, CancellationToken ct)
        => _api.PostAsync<object>($"{Base}/statement-lines/{lineId}/match", new ManualMatchStatementLineRequest
        {
            BankTransactionId = bankTransactionId
        }, ct);

    public Task<ApiResult<object?>> IgnoreStatementLineAsync(int lineId, CancellationToken ct)
        => _api.PostAsync<object>($"{Base}/statement-lines/{lineId}/ignore", null, ct);

    // Cash Accounts
    public Task<PagedResult<CashAccountListItem>> GetCashAccountsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<CashAccountListItem>(Q("cash-accounts", search, page, pageSize), ct);
    /// <summary>
    /// Cash accounts follow the bank-account pattern of get, create, update and delete with int
    /// ids.
    /// </summary>
    public Task<ApiResult<CashAccountResponse?>> GetCashAccountAsync(int id, CancellationToken ct)
        => _api.GetAsync<CashAccountResponse>($"{Base}/cash-accounts/{id}", ct);
    public Task<ApiResult<CashAccountResponse?>> CreateCashAccountAsync(CreateCashAccountRequest req, CancellationToken ct)
        => _api.PostAsync<CashAccountResponse>("api/banking/cash-accounts", req, ct);
    public Task<ApiResult<CashAccountResponse?>> UpdateCashAccountAsync(int id, UpdateCashAccountRequest req, CancellationToken ct)
        => _api.PutAsync<CashAccountResponse>($"{Base}/cash-accounts/{id}", req, ct);
    public Task<ApiResult<object?>> DeleteCashAccountAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/cash-accounts/{id}", ct);

    // Cash–Bank mappings
    public Task<PagedResult<CashBankAccountListItem>> GetCashBankAccountsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<CashBankAccountListItem>(Q("cash-bank-accounts", search, page, pageSize), ct);
    /// <summary>
    /// Cash–bank mappings have only list, create and delete; this client offers no update call for
    /// them.
    /// </summary>
    public Task<ApiResult<CashBankAccountResponse?>> CreateCashBankAccountAsync(CreateCashBankAccountRequest req, CancellationToken ct)
        => _api.PostAsync<CashBankAccountResponse>("api/banking/cash-bank-accounts", req, ct);
    public Task<ApiResult<object?>> DeleteCashBankAccountAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/cash-bank-accounts/{id}", ct);

    // Fund Transfers
    public Task<PagedResult<FundTransferListItem>> GetFundTransfersAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<FundTransferListItem>(Q("fund-transfers", search, page, pageSize), ct);
    public Task<ApiResult<FundTransferResponse?>> GetFundTransferAsync(int id, CancellationToken ct)
        => _api.GetAsync<FundTransferResponse>($"{Base}/fund-transfers/{id}", ct);
    public Task<ApiResult<FundTransferResponse?>> CreateFundTransferAsync(CreateFundTransferRequest req, CancellationToken ct)
        => _api.PostAsync<FundTransferResponse>("api/banking/fund-transfers", req, ct);
    public Task<ApiResult<FundTransferResponse?>> UpdateFundTransferAsync(int id, UpdateFundTransferRequest req, CancellationToken ct)
        => _api.PutAsync<FundTransferResponse>($"{Base}/fund-transfers/{id}", req, ct);
    public Task<ApiResult<object?>> DeleteFundTransferAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/fund-transfers/{id}", ct);
}
