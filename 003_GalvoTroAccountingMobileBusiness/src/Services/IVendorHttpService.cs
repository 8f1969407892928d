/*
 * Declares the asynchronous contract for vendors and five kinds of child record: addresses,
 * contacts, tax profiles, bank details and documents. Each child kind has the same four
 * operations. Create and list are keyed by the owning vendorId alone, while update and delete also
 * need the child id. The vendor list takes search and paging arguments. The child lists take only
 * vendorId but still return PagedResult. Creates and updates return ApiResult of the response
 * type, and deletes return ApiResult<object>.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Vendor;
using System.Net.Http.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IVendorHttpService
{
    /// <summary>
    /// With no arguments this asks for page 1 of 20 rows and no search text.
    /// </summary>
    Task<PagedResult<VendorListItem>> GetVendorsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<VendorResponse>> GetVendorAsync(int id, CancellationToken ct = default);
    Task<ApiResult<VendorResponse>> CreateVendorAsync(CreateVendorRequest req, CancellationToken ct = default);
    Task<ApiResult<VendorResponse>> UpdateVendorAsync(int id, UpdateVendorRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteVendorAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// This method takes no paging arguments, so the caller cannot choose which page comes back or
    /// how many rows it holds.
    /// </summary>
    Task<PagedResult<VendorAddressListItem>> GetAddressesAsync(int vendorId, CancellationToken ct = default);
    Task<ApiResult<VendorAddressResponse>> CreateAddressAsync(int vendorId, CreateVendorAddressRequest req, CancellationToken ct = default);
    /// <summary>
    /// Both ids are required: vendorId names the owner and id names the address under it.
    /// </summary>
    Task<ApiResult<VendorAddressResponse>> UpdateAddressAsync(int vendorId, int id, UpdateVendorAddressRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAddressAsync(int vendorId, int id, CancellationToken ct = default);

    Task<PagedResult<VendorContactListItem>> GetContactsAsync(int vendorId, CancellationToken ct = default);
    Task<ApiResult<VendorContactResponse>> CreateContactAsync(int vendorId, CreateVendorContactRequest req, CancellationToken ct = default);
    Task<ApiResult<VendorContactResponse>> UpdateContactAsync(int vendorId, int id, UpdateVendorContactRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteContactAsync(int vendorId, int id, CancellationToken ct = default);

    Task<PagedResult<VendorTaxProfileListItem>> GetTaxProfilesAsync(int vendorId, CancellationToken ct = default);
    Task<ApiResult<VendorTaxProfileResponse>> CreateTaxProfileAsync(int vendorId, CreateVendorTaxProfileRequest req, CancellationToken ct = default);
    Task<ApiResult<VendorTaxProfileResponse>> UpdateTaxProfileAsync(int vendorId, int id, UpdateVendorTaxProfileRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxProfileAsync(int vendorId, int id, CancellationToken ct = default);

    Task<PagedResult<VendorBankDetailListItem>> GetBankDetailsAsync(int vendorId, CancellationToken ct = default);
    Task<ApiResult<VendorBankDetailResponse>> CreateBankDetailAsync(int vendorId, CreateVendorBankDetailRequest req, CancellationToken ct = default);
    Task<ApiResult<VendorBankDetailResponse>> UpdateBankDetailAsync(int vendorId, int id, UpdateVendorBankDetailRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteBankDetailAsync(int vendorId, int id, CancellationToken ct = default);

    /// <summary>
    /// Documents follow the same vendor-scoped list, create, update and delete pattern as the other
    /// child records.
    /// </summary>
    Task<PagedResult<VendorDocumentListItem>> GetDocumentsAsync(int vendorId, CancellationToken ct = default);
    Task<ApiResult<VendorDocumentResponse>> CreateDocumentAsync(int vendorId, CreateVendorDocumentRequest req, CancellationToken ct = default);
    Task<ApiResult<VendorDocumentResponse>> UpdateDocumentAsync(int vendorId, int id, UpdateVendorDocumentRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteDocumentAsync(int vendorId, int id, CancellationToken ct = default);
}
