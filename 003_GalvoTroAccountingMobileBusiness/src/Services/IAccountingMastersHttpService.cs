/*
 * Declares the client calls for accounting master data: account groups, ledgers, voucher types and
 * series, cost and profit centers, bank and cash accounts, and posting rules. Searchable lists
 * return a PagedResult with optional search text and paging, while voucher types and series return
 * whole inside an ApiResult. Single items and changes return an ApiResult, and every delete
 * returns ApiResult<object>. The file also declares the FeatureState enum.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Accounting;
using GalvoTro.Accounting.Model.DTOs.Banking;
using GalvoTro.Accounting.Model.DTOs.Voucher;
using BankAccountResponse = GalvoTro.Accounting.Model.DTOs.Banking.BankAccountResponse;
using CreateBankAccountRequest = GalvoTro.Accounting.Model.DTOs.Banking.CreateBankAccountRequest;
using CreatePostingRuleRequest = GalvoTro.Accounting.Model.DTOs.PostingRule.CreatePostingRuleRequest;
using PostingRuleResponse = GalvoTro.Accounting.Model.DTOs.PostingRule.PostingRuleResponse;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    /// <summary>
    /// Every method takes an optional CancellationToken, and the paged lists default to page 1 with
    /// 20 rows and no search text.
    /// </summary>
    public interface IAccountingMastersHttpService
    {
        Task<PagedResult<AccountGroupListItem>> GetAccountGroupsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        /// <summary>
        /// Account groups and ledgers have the full get, create, update and delete set; the other
        /// masters only list, create and delete.
        /// </summary>
        Task<ApiResult<AccountGroupResponse>> GetAccountGroupAsync(int id, CancellationToken ct = default);
        Task<ApiResult<AccountGroupResponse>> CreateAccountGroupAsync(CreateAccountGroupRequest req, CancellationToken ct = default);
        Task<ApiResult<AccountGroupResponse>> UpdateAccountGroupAsync(int id, UpdateAccountGroupRequest req, CancellationToken ct = default);
        /// <summary>Deletes the account group.</summary>
        Task<ApiResult<object>> DeleteAccountGroupAsync(int id, CancellationToken ct = default);

        Task<PagedResult<LedgerAccountListItem>> GetLedgersAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<LedgerAccountResponse>> GetLedgerAsync(int id, CancellationToken ct = default);
        Task<ApiResult<LedgerAccountResponse>> CreateLedgerAsync(CreateLedgerAccountRequest req, CancellationToken ct = default);
        Task<ApiResult<LedgerAccountResponse>> UpdateLedgerAsync(int id, UpdateLedgerAccountRequest req, CancellationToken ct = default);
        /// <summary>Deletes the ledger.</summary>
        Task<ApiResult<object>> DeleteLedgerAsync(int id, CancellationToken ct = default);

        /// <summary>
        /// Voucher types are neither paged nor searchable: the whole list arrives in one ApiResult.
        /// </summary>
        Task<ApiResult<List<VoucherTypeListItem>>> GetVoucherTypesAsync(CancellationToken ct = default);
        Task<ApiResult<VoucherTypeResponse>> CreateVoucherTypeAsync(CreateVoucherTypeRequest req, CancellationToken ct = default);
        /// <summary>Deletes the voucher type.</summary>
        Task<ApiResult<object>> DeleteVoucherTypeAsync(int id, CancellationToken ct = default);

        /// <summary>
        /// Series are listed per voucher type, selected by that type's id.
        /// </summary>
        Task<ApiResult<List<VoucherSeriesListItem>>> GetVoucherSeriesAsync(int voucherTypeId, CancellationToken ct = default);
        Task<ApiResult<VoucherSeriesResponse>> CreateVoucherSeriesAsync(CreateVoucherSeriesRequest req, CancellationToken ct = default);
        /// <summary>Deletes the voucher series.</summary>
        Task<ApiResult<object>> DeleteVoucherSeriesAsync(int id, CancellationToken ct = default);

        Task<PagedResult<CostCenterListItem>> GetCostCentersAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<CostCenterResponse>> CreateCostCenterAsync(CreateCostCenterRequest req, CancellationToken ct = default);
        /// <summary>Deletes the cost center.</summary>
        Task<ApiResult<object>> DeleteCostCenterAsync(int id, CancellationToken ct = default);

        Task<PagedResult<ProfitCenterListItem>> GetProfitCentersAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<ProfitCenterResponse>> CreateProfitCenterAsync(CreateProfitCenterRequest req, CancellationToken ct = default);
        /// <summary>Deletes the profit center.</summary>
        Task<ApiResult<object>> DeleteProfitCenterAsync(int id, CancellationToken ct = default);

        /// <summary>
        /// Uses the Banking request and response types chosen by the aliases above.
        /// </summary>
        Task<PagedResult<BankAccountListItem>> GetBankAccountsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<BankAccountResponse>> CreateBankAccountAsync(CreateBankAccountRequest req, CancellationToken ct = default);
        /// <summary>Deletes the bank account.</summary>
        Task<ApiResult<object>> DeleteBankAccountAsync(int id, CancellationToken ct = default);

        Task<PagedResult<CashAccountListItem>> GetCashAccountsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<CashAccountResponse>> CreateCashAccountAsync(CreateCashAccountRequest req, CancellationToken ct = default);
        /// <summary>Deletes the cash account.</summary>
        Task<ApiResult<object>> DeleteCashAccountAsync(int id, CancellationToken ct = default);

        /// <summary>
        /// The create and response types here come from the PostingRule namespace through the
        /// aliases.
        /// </summary>
        Task<PagedResult<PostingRuleListItem>> GetPostingRulesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<PostingRuleResponse>> CreatePostingRuleAsync(CreatePostingRuleRequest req, CancellationToken ct = default);
        /// <summary>Deletes the posting rule.</summary>
        Task<ApiResult<object>> DeletePostingRuleAsync(int id, CancellationToken ct = default);
    }

    /// <summary>
    /// Four access levels for a feature. default(FeatureState) is Open, since it is the first
    /// member with value 0.
    /// </summary>
    public enum FeatureState
    {
        Open,
        ReadOnly,
        Locked,
        Hidden
    }
}
