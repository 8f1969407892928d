/*
 * Gives the app typed calls to the vendor routes: the vendor itself plus five child collections,
 * namely addresses, contacts, tax profiles, bank details and documents, each nested under the
 * vendor's id. Every method just builds a relative URL and passes it, with any request body and
 * the cancellation token, to the injected IApiClient, which sends it and wraps the reply. Only the
 * vendor list takes search and paging; the child lists send no query, yet still come back as
 * PagedResult. The class holds nothing but the client, so calls may run in any order.
 */
using GalvoTro.Accounting.Model.DTOs.Vendor;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class VendorHttpService : IVendorHttpService
{
    private readonly IApiClient _api;
    /// <summary>
    /// All routes start from this prefix, with ids and child segments appended after a slash, for
    /// example api/Vendor/7/contacts/3.
    /// </summary>
    private const string Base = "api/Vendor";

    public VendorHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// The three query values go to BuildQuery with the bare prefix as path; for instance no
    /// search, page 1 and size 50 pass the keys page and pageSize with the values 1 and 50, plus a
    /// null search that BuildQuery handles.
    /// </summary>
    public Task<PagedResult<VendorListItem>> GetVendorsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<VendorListItem>(
            _api.BuildQuery(Base, new Dictionary<string, string?>
            {
                ["search"] = search,
                ["page"] = page.ToString(),
                ["pageSize"] = pageSize.ToString(),
            }), ct);

    public Task<ApiResult<VendorResponse>> GetVendorAsync(int id, CancellationToken ct) =>
        _api.GetAsync<VendorResponse>($"{Base}/{id}", ct);

    public Task<ApiResult<VendorResponse>> CreateVendorAsync(CreateVendorRequest req, CancellationToken ct) =>
        _api.PostAsync<VendorResponse>(Base, req, ct);

    public Task<ApiResult<VendorResponse>> UpdateVendorAsync(int id, UpdateVendorRequest req, CancellationToken ct) =>
        _api.PutAsync<VendorResponse>($"{Base}/{id}", req, ct);

    /// <summary>
    /// Deleting a vendor reads the reply as object, so only the result's success flag and message
    /// are meaningful to callers.
    /// </summary>
    public Task<ApiResult<object>> DeleteVendorAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{id}", ct);

    /// <summary>
    /// Child lists send no page or page size, so the server's own defaults decide how much one call
    /// returns.
    /// </summary>
    public Task<PagedResult<VendorAddressListItem>> GetAddressesAsync(int vendorId, CancellationToken ct) =>
        _api.GetPagedAsync<VendorAddressListItem>($"{Base}/{vendorId}/addresses", ct);

    public Task<ApiResult<VendorAddressResponse>> CreateAddressAsync(int vendorId, CreateVendorAddressRequest req, CancellationToken ct) =>
        _api.PostAsync<VendorAddressResponse>($"{Base}/{vendorId}/addresses", req, ct);

    /// <summary>
    /// Child updates and deletes put both ids in the URL, so the caller must pass the vendor that
    /// owns the child as well as the child's own id.
    /// </summary>
    public Task<ApiResult<VendorAddressResponse>> UpdateAddressAsync(int vendorId, int id, UpdateVendorAddressRequest req, CancellationToken ct) =>
        _api.PutAsync<VendorAddressResponse>($"{Base}/{vendorId}/addresses/{id}", req, ct);

    public Task<ApiResult<object>> DeleteAddressAsync(int vendorId, int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{vendorId}/addresses/{id}", ct);

    public Task<PagedResult<VendorContactListItem>> GetContactsAsync(int vendorId, CancellationToken ct) =>
        _api.GetPagedAsync<VendorContactListItem>($"{Base}/{vendorId}/contacts", ct);

    public Task<ApiResult<VendorContactResponse>> CreateContactAsync(int vendorId, CreateVendorContactRequest req, CancellationToken ct) =>
        _api.PostAsync<VendorContactResponse>($"{Base}/{vendorId}/contacts", req, ct);

    public Task<ApiResult<VendorContactResponse>> UpdateContactAsync(int vendorId, int id, UpdateVendorContactRequest req, CancellationToken ct) =>
        _api.PutAsync<VendorContactResponse>($"{Base}/{vendorId}/contacts/{id}", req, ct);

    public Task<ApiResult<object>> DeleteContactAsync(int vendorId, int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{vendorId}/contacts/{id}", ct);

    public Task<PagedResult<VendorTaxProfileListItem>> GetTaxProfilesAsync(int vendorId, CancellationToken ct) =>
        _api.GetPagedAsync<VendorTaxProfileListItem>($"{Base}/{vendorId}/tax-profiles", ct);

    public Task<ApiResult<VendorTaxProfileResponse>> CreateTaxProfileAsync(int vendorId, CreateVendorTaxProfileRequest req, CancellationToken ct) =>
        _api.PostAsync<VendorTaxProfileResponse>($"{Base}/{vendorId}/tax-profiles", req, ct);

    public Task<ApiResult<VendorTaxProfileResponse>> UpdateTaxProfileAsync(int vendorId, int id, UpdateVendorTaxProfileRequest req, CancellationToken ct) =>
        _api.PutAsync<VendorTaxProfileResponse>($"{Base}/{vendorId}/tax-profiles/{id}", req, ct);

    public Task<ApiResult<object>> DeleteTaxProfileAsync(int vendorId, int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{vendorId}/tax-profiles/{id}", ct);

    /// <summary>
    /// Bank details follow the same list, create, update and delete shape as the other child
    /// collections.
    /// </summary>
    public Task<PagedResult<VendorBankDetailListItem>> GetBankDetailsAsync(int vendorId, CancellationToken ct) =>
        _api.GetPagedAsync<VendorBankDetailListItem>($"{Base}/{vendorId}/bank-details", ct);

    public Task<ApiResult<VendorBankDetailResponse>> CreateBankDetailAsync(int vendorId, CreateVendorBankDetailRequest req, CancellationToken ct) =>
        _api.PostAsync<VendorBankDetailResponse>($"{Base}/{vendorId}/bank-details", req, ct);

    public Task<ApiResult<VendorBankDetailResponse>> UpdateBankDetailAsync(int vendorId, int id, UpdateVendorBankDetailRequest req, CancellationToken ct) =>
        _api.PutAsync<VendorBankDetailResponse>($"{Base}/{vendorId}/bank-details/{id}", req, ct);

    public Task<ApiResult<object>> DeleteBankDetailAsync(int vendorId, int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{vendorId}/bank-details/{id}", ct);

    public Task<PagedResult<VendorDocumentListItem>> GetDocumentsAsync(int vendorId, CancellationToken ct) =>
        _api.GetPagedAsync<VendorDocumentListItem>($"{Base}/{vendorId}/documents", ct);

    /// <summary>
    /// Documents are created from a request object sent as an ordinary body through PostAsync, not
    /// as a multipart upload like UPI proofs.
    /// </summary>
    public Task<ApiResult<VendorDocumentResponse>> CreateDocumentAsync(int vendorId, CreateVendorDocumentRequest req, CancellationToken ct) =>
        _api.PostAsync<VendorDocumentResponse>($"{Base}/{vendorId}/documents", req, ct);

    public Task<ApiResult<VendorDocumentResponse>> UpdateDocumentAsync(int vendorId, int id, UpdateVendorDocumentRequest req, CancellationToken ct) =>
        _api.PutAsync<VendorDocumentResponse>($"{Base}/{vendorId}/documents/{id}", req, ct);

    public Task<ApiResult<object>> DeleteDocumentAsync(int vendorId, int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{vendorId}/documents/{id}", ct);
}
