/*
 * Maps each customer operation onto an HTTP call through the shared IApiClient, with routes built
 * under api/Customer. The customer itself is addressed as api/Customer/{id}. Its addresses,
 * contacts, tax profiles, bank details and documents are nested as
 * api/Customer/{customerId}/{collection}/{id}, so every child call needs the parent customer id as
 * well as its own. Each method hands back the client's task directly without awaiting it, so
 * success, failure and cancellation reporting all come from IApiClient and its ApiResult and
 * PagedResult wrappers. The class holds no state beyond the injected client.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Customer;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Calls the web app's Customer API — the existing server-side CRUD logic — for the
/// customer master and its child records.</summary>
public sealed class CustomerHttpService : ICustomerHttpService
{
    private readonly IApiClient _api;
    /// <summary>
    /// Route prefix shared by every call in this class; changing it moves both the customer
    /// endpoints and all the nested child-record endpoints.
    /// </summary>
    private const string Base = "api/Customer";

    public CustomerHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// Only the customer list sends search and paging as query parameters, which BuildQuery
    /// attaches to the base route. The page numbers are turned into text with int.ToString().
    /// </summary>
    public Task<PagedResult<CustomerListItem>> GetCustomersAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<CustomerListItem>(_api.BuildQuery(Base, new() { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);

    public Task<ApiResult<CustomerResponse>> GetCustomerAsync(int id, CancellationToken ct) => _api.GetAsync<CustomerResponse>($"{Base}/{id}", ct);
    /// <summary>
    /// Create posts to the bare collection route and update puts to the id route. Both expect the
    /// saved customer back as CustomerResponse.
    /// </summary>
    public Task<ApiResult<CustomerResponse>> CreateCustomerAsync(CreateCustomerRequest req, CancellationToken ct) => _api.PostAsync<CustomerResponse>(Base, req, ct);
    public Task<ApiResult<CustomerResponse>> UpdateCustomerAsync(int id, UpdateCustomerRequest req, CancellationToken ct) => _api.PutAsync<CustomerResponse>($"{Base}/{id}", req, ct);
    /// <summary>
    /// Delete is typed as object because no particular response body is read; callers check the
    /// ApiResult rather than a returned record.
    /// </summary>
    public Task<ApiResult<object>> DeleteCustomerAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/{id}", ct);

    // --- Addresses ---
    public Task<PagedResult<CustomerAddressListItem>> GetAddressesAsync(int customerId, CancellationToken ct) => _api.GetPagedAsync<CustomerAddressListItem>($"{Base}/{customerId}/addresses", ct);
    /// <summary>
    /// The child collection reads above each create, such as the address list, pass no search or
    /// paging parameters. They call the nested route as is, though their results are still unpacked
    /// as PagedResult.
    /// </summary>
    public Task<ApiResult<CustomerAddressResponse>> CreateAddressAsync(int customerId, CreateCustomerAddressRequest req, CancellationToken ct) => _api.PostAsync<CustomerAddressResponse>($"{Base}/{customerId}/addresses", req, ct);
    public Task<ApiResult<CustomerAddressResponse>> UpdateAddressAsync(int customerId, int id, UpdateCustomerAddressRequest req, CancellationToken ct) => _api.PutAsync<CustomerAddressResponse>($"{Base}/{customerId}/addresses/{id}", req, ct);
    /// <summary>
    /// Child deletes need both ids. For example, customerId 7 and id 3 call
    /// api/Customer/7/addresses/3.
    /// </summary>
    public Task<ApiResult<object>> DeleteAddressAsync(int customerId, int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/{customerId}/addresses/{id}", ct);

    // --- Contacts ---
    public Task<PagedResult<CustomerContactListItem>> GetContactsAsync(int customerId, CancellationToken ct) => _api.GetPagedAsync<CustomerContactListItem>($"{Base}/{customerId}/contacts", ct);
    public Task<ApiResult<CustomerContactResponse>> CreateContactAsync(int customerId, CreateCustomerContactRequest req, CancellationToken ct) => _api.PostAsync<CustomerContactResponse>($"{Base}/{customerId}/contacts", req, ct);
    public Task<ApiResult<CustomerContactResponse>> UpdateContactAsync(int customerId, int id, UpdateCustomerContactRequest req, CancellationToken ct) => _api.PutAsync<CustomerContactResponse>($"{Base}/{customerId}/contacts/{id}", req, ct);
    public Task<ApiResult<object>> DeleteContactAsync(int customerId, int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/{customerId}/contacts/{id}", ct);

    // --- Tax profiles ---
    public Task<PagedResult<CustomerTaxProfileListItem>> GetTaxProfilesAsync(int customerId, CancellationToken ct) => _api.GetPagedAsync<CustomerTaxProfileListItem>($"{Base}/{customerId}/tax-profiles", ct);
    /// <summary>
    /// Tax profiles use the hyphenated tax-profiles segment, and bank details use bank-details;
    /// these segment strings must match the server routes exactly.
    /// </summary>
    public Task<ApiResult<CustomerTaxProfileResponse>> CreateTaxProfileAsync(int customerId, CreateCustomerTaxProfileRequest req, CancellationToken ct) => _api.PostAsync<CustomerTaxProfileResponse>($"{Base}/{customerId}/tax-profiles", req, ct);
    public Task<ApiResult<CustomerTaxProfileResponse>> UpdateTaxProfileAsync(int customerId, int id, UpdateCustomerTaxProfileRequest req, CancellationToken ct) => _api.PutAsync<CustomerTaxProfileResponse>($"{Base}/{customerId}/tax-profiles/{id}", req, ct);
    public Task<ApiResult<object>> DeleteTaxProfileAsync(int customerId, int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/{customerId}/tax-profiles/{id}", ct);

    // --- Bank details ---
    public Task<PagedResult<CustomerBankDetailListItem>> GetBankDetailsAsync(int customerId, CancellationToken ct) => _api.GetPagedAsync<CustomerBankDetailListItem>($"{Base}/{customerId}/bank-details", ct);
    public Task<ApiResult<CustomerBankDetailResponse>> CreateBankDetailAsync(int customerId, CreateCustomerBankDetailRequest req, CancellationToken ct) => _api.PostAsync<CustomerBankDetailResponse>($"{Base}/{customerId}/bank-details", req, ct);
    public Task<ApiResult<CustomerBankDetailResponse>> UpdateBankDetailAsync(int customerId, int id, UpdateCustomerBankDetailRequest req, CancellationToken ct) => _api.PutAsync<CustomerBankDetailResponse>($"{Base}/{customerId}/bank-details/{id}", req, ct);
    public Task<ApiResult<object>> DeleteBankDetailAsync(int customerId, int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/{customerId}/bank-details/{id}", ct);

    // --- Documents ---
    public Task<PagedResult<CustomerDocumentListItem>> GetDocumentsAsync(int customerId, CancellationToken ct) => _api.GetPagedAsync<CustomerDocumentListItem>($"{Base}/{customerId}/documents", ct);
    /// <summary>
    /// Documents follow the same create, update and delete pattern as the other child collections.
    /// </summary>
    public Task<ApiResult<CustomerDocumentResponse>> CreateDocumentAsync(int customerId, CreateCustomerDocumentRequest req, CancellationToken ct) => _api.PostAsync<CustomerDocumentResponse>($"{Base}/{customerId}/documents", req, ct);
    public Task<ApiResult<CustomerDocumentResponse>> UpdateDocumentAsync(int customerId, int id, UpdateCustomerDocumentRequest req, CancellationToken ct) => _api.PutAsync<CustomerDocumentResponse>($"{Base}/{customerId}/documents/{id}", req, ct);
    public Task<ApiResult<object>> DeleteDocumentAsync(int customerId, int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/{customerId}/documents/{id}", ct);
}
