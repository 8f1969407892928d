/*
 * Maps each accounting-master operation to one IApiClient call. List methods take search, page and
 * pageSize and return a PagedResult. Gets, updates and deletes go to a route ending in the
 * record's id, and creates post to the collection route. Only account groups and ledgers have
 * get-by-id and update. Voucher types and series are fetched as one large page and repacked by
 * Whole into a plain list result. The injected client is the only state.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Accounting;
using GalvoTro.Accounting.Model.DTOs.Banking;
using BankAccountResponse = GalvoTro.Accounting.Model.DTOs.Banking.BankAccountResponse;
using CreateBankAccountRequest = GalvoTro.Accounting.Model.DTOs.Banking.CreateBankAccountRequest;
using CreatePostingRuleRequest = GalvoTro.Accounting.Model.DTOs.PostingRule.CreatePostingRuleRequest;
using PostingRuleResponse = GalvoTro.Accounting.Model.DTOs.PostingRule.PostingRuleResponse;
using GalvoTro.Accounting.Model.DTOs.Voucher;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Client for the accounting masters. Groups, ledgers, centres and posting rules sit under
/// api/accounting; voucher types and series under api/vouchers and bank and cash accounts under
/// api/banking, the routes the voucher and banking clients use.
/// </summary>
public sealed class AccountingMastersHttpService : IAccountingMastersHttpService
{
    private readonly IApiClient _api;
    /// <summary>
    /// Prefix for the routes under api/accounting; the voucher and banking routes are written out
    /// in full.
    /// </summary>
    private const string Base = "api/accounting";

    /// <summary>
    /// The client is kept for every call and is the only thing this service stores.
    /// </summary>
    public AccountingMastersHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// Hands BuildQuery the route and three named values. For example, ledgers page 2 of 20 with
    /// search "cash" gives api/accounting/ledgers with search=cash, page=2 and pageSize=20. A null
    /// search is passed on as null for BuildQuery to handle. The ints format without group
    /// separators, so 1500 stays "1500".
    /// </summary>
    private string Paged(string route, string? search, int page, int pageSize) =>
        _api.BuildQuery(route, new Dictionary<string, string?>
        {
            ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString(),
        });

    /// <summary>The one page of a full-list call as a plain list result.</summary>
    private static ApiResult<List<T>> Whole<T>(PagedResult<T> p) =>
        new() { Success = p.Success, Message = p.Message, Data = p.Data, IsTransient = p.IsTransient };

    /// <summary>
    /// Every method passes ct straight to the client, so cancelling it ends the request without any
    /// handling here.
    /// </summary>
    public Task<PagedResult<AccountGroupListItem>> GetAccountGroupsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<AccountGroupListItem>(Paged($"{Base}/account-groups", search, page, pageSize), ct);

    /// <summary>
    /// The int id goes directly into the path: id 42 gives api/accounting/account-groups/42.
    /// </summary>
    public Task<ApiResult<AccountGroupResponse>> GetAccountGroupAsync(int id, CancellationToken ct) =>
        _api.GetAsync<AccountGroupResponse>($"{Base}/account-groups/{id}", ct);

    public Task<ApiResult<AccountGroupResponse>> CreateAccountGroupAsync(CreateAccountGroupRequest req, CancellationToken ct) =>
        _api.PostAsync<AccountGroupResponse>($"{Base}/account-groups", req, ct);

    public Task<ApiResult<AccountGroupResponse>> UpdateAccountGroupAsync(int id, UpdateAccountGroupRequest req, CancellationToken ct) =>
        _api.PutAsync<AccountGroupResponse>($"{Base}/account-groups/{id}", req, ct);

    /// <summary>
    /// Deletes are typed as object, so the result's data is not read as any model; Success and
    /// Message carry the outcome.
    /// </summary>
    public Task<ApiResult<object>> DeleteAccountGroupAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/account-groups/{id}", ct);

    public Task<PagedResult<LedgerAccountListItem>> GetLedgersAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<LedgerAccountListItem>(Paged($"{Base}/ledgers", search, page, pageSize), ct);

    public Task<ApiResult<LedgerAccountResponse>> GetLedgerAsync(int id, CancellationToken ct) =>
        _api.GetAsync<LedgerAccountResponse>($"{Base}/ledgers/{id}", ct);

    public Task<ApiResult<LedgerAccountResponse>> CreateLedgerAsync(CreateLedgerAccountRequest req, CancellationToken ct) =>
        _api.PostAsync<LedgerAccountResponse>($"{Base}/ledgers", req, ct);

    public Task<ApiResult<LedgerAccountResponse>> UpdateLedgerAsync(int id, UpdateLedgerAccountRequest req, CancellationToken ct) =>
        _api.PutAsync<LedgerAccountResponse>($"{Base}/ledgers/{id}", req, ct);

    public Task<ApiResult<object>> DeleteLedgerAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/ledgers/{id}", ct);

    /// <summary>
    /// Requests only the first page, of at most 500 types. Whole copies its success, message, data
    /// and transient flag into a list result and drops the paging counts.
    /// </summary>
    public async Task<ApiResult<List<VoucherTypeListItem>>> GetVoucherTypesAsync(CancellationToken ct) =>
        Whole(await _api.GetPagedAsync<VoucherTypeListItem>("api/vouchers/types?pageSize=500", ct));

    public Task<ApiResult<VoucherTypeResponse>> CreateVoucherTypeAsync(CreateVoucherTypeRequest req, CancellationToken ct) =>
        _api.PostAsync<VoucherTypeResponse>("api/vouchers/types", req, ct);

    public Task<ApiResult<object>> DeleteVoucherTypeAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"api/vouchers/types/{id}", ct);

    /// <summary>
    /// voucherTypeId is written into the query by hand rather than through BuildQuery; an int needs
    /// no escaping, so type 7 gives api/vouchers/series?voucherTypeId=7&amp;pageSize=500.
    /// </summary>
    public async Task<ApiResult<List<VoucherSeriesListItem>>> GetVoucherSeriesAsync(int voucherTypeId, CancellationToken ct) =>
        Whole(await _api.GetPagedAsync<VoucherSeriesListItem>($"api/vouchers/series?voucherTypeId={voucherTypeId}&pageSize=500", ct));

    public Task<ApiResult<VoucherSeriesResponse>> CreateVoucherSeriesAsync(CreateVoucherSeriesRequest req, CancellationToken ct) =>
        _api.PostAsync<VoucherSeriesResponse>("api/vouchers/series", req, ct);

    public Task<ApiResult<object>> DeleteVoucherSeriesAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"api/vouchers/series/{id}", ct);

    /// <summary>
    /// Cost centres, profit centres, bank and cash accounts and posting rules each have only list,
    /// create and delete here.
    /// </summary>
    public Task<PagedResult<CostCenterListItem>> GetCostCentersAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<CostCenterListItem>(Paged($"{Base}/cost-centers", search, page, pageSize), ct);

    public Task<ApiResult<CostCenterResponse>> CreateCostCenterAsync(CreateCostCenterRequest req, CancellationToken ct) =>
        _api.PostAsync<CostCenterResponse>($"{Base}/cost-centers", req, ct);

    public Task<ApiResult<object>> DeleteCostCenterAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/cost-centers/{id}", ct);

    public Task<PagedResult<ProfitCenterListItem>> GetProfitCentersAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<ProfitCenterListItem>(Paged($"{Base}/profit-centers", search, page, pageSize), ct);

    public Task<ApiResult<ProfitCenterResponse>> CreateProfitCenterAsync(CreateProfitCenterRequest req, CancellationToken ct) =>
        _api.PostAsync<ProfitCenterResponse>($"{Base}/profit-centers", req, ct);

    public Task<ApiResult<object>> DeleteProfitCenterAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/profit-centers/{id}", ct);

    /// <summary>
    /// Bank accounts use the banking route with the same search and paging query as the accounting
    /// lists.
    /// </summary>
    public Task<PagedResult<BankAccountListItem>> GetBankAccountsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<BankAccountListItem>(Paged("api/banking/bank-accounts", search, page, pageSize), ct);

    public Task<ApiResult<BankAccountResponse>> CreateBankAccountAsync(CreateBankAccountRequest req, CancellationToken ct) =>
        _api.PostAsync<BankAccountResponse>("api/banking/bank-accounts", req, ct);

    public Task<ApiResult<object>> DeleteBankAccountAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"api/banking/bank-accounts/{id}", ct);

    /// <summary>
    /// Cash accounts follow the bank-account pattern on their own banking route.
    /// </summary>
    public Task<PagedResult<CashAccountListItem>> GetCashAccountsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<CashAccountListItem>(Paged("api/banking/cash-accounts", search, page, pageSize), ct);

    public Task<ApiResult<CashAccountResponse>> CreateCashAccountAsync(CreateCashAccountRequest req, CancellationToken ct) =>
        _api.PostAsync<CashAccountResponse>("api/banking/cash-accounts", req, ct);

    public Task<ApiResult<object>> DeleteCashAccountAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"api/banking/cash-accounts/{id}", ct);

    /// <summary>
    /// Posting rules return to the api/accounting prefix, though their request and response types
    /// come from the PostingRule namespace through the aliases above.
    /// </summary>
    public Task<PagedResult<PostingRuleListItem>> GetPostingRulesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<PostingRuleListItem>(Paged($"{Base}/posting-rules", search, page, pageSize), ct);

    public Task<ApiResult<PostingRuleResponse>> CreatePostingRuleAsync(CreatePostingRuleRequest req, CancellationToken ct) =>
        _api.PostAsync<PostingRuleResponse>($"{Base}/posting-rules", req, ct);

    public Task<ApiResult<object>> DeletePostingRuleAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/posting-rules/{id}", ct);
}
