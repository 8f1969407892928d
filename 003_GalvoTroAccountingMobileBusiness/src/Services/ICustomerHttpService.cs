/*
 * Declares asynchronous calls for customers and five kinds of child record: addresses, contacts,
 * tax profiles, bank details and documents. The customer list is searchable and paged, defaulting
 * to page 1 and pageSize 20. Each child kind has four calls: list by customerId, and create,
 * update and delete by customerId plus the child's own id. Child lists return a PagedResult yet
 * take no search or paging arguments. Single records come back in an ApiResult of the response
 * DTO, deletes as ApiResult<object>, and every call takes an optional CancellationToken.
 */
using System.Net.Http.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Customer;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface ICustomerHttpService
{
    // ── Customers ──
    Task<PagedResult<CustomerListItem>> GetCustomersAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<CustomerResponse>> GetCustomerAsync(int id, CancellationToken ct = default);
    Task<ApiResult<CustomerResponse>> CreateCustomerAsync(CreateCustomerRequest req, CancellationToken ct = default);
    /// <summary>
    /// The id argument picks the record to change, and UpdateCustomerRequest is a separate type
    /// from CreateCustomerRequest.
    /// </summary>
    Task<ApiResult<CustomerResponse>> UpdateCustomerAsync(int id, UpdateCustomerRequest req, CancellationToken ct = default);
    /// <summary>
    /// Deleting a customer returns no typed payload, and the signature says nothing about its child
    /// records.
    /// </summary>
    Task<ApiResult<object>> DeleteCustomerAsync(int id, CancellationToken ct = default);

    // ── Addresses ──
    Task<PagedResult<CustomerAddressListItem>> GetAddressesAsync(int customerId, CancellationToken ct = default);
    /// <summary>
    /// The parent customer is given as a separate argument alongside the request.
    /// </summary>
    Task<ApiResult<CustomerAddressResponse>> CreateAddressAsync(int customerId, CreateCustomerAddressRequest req, CancellationToken ct = default);
    /// <summary>
    /// customerId comes before the child id. Both are int, so the compiler cannot catch the two
    /// being swapped. The same order holds for every child update and delete below.
    /// </summary>
    Task<ApiResult<CustomerAddressResponse>> UpdateAddressAsync(int customerId, int id, UpdateCustomerAddressRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAddressAsync(int customerId, int id, CancellationToken ct = default);

    // ── Contacts ──
    Task<PagedResult<CustomerContactListItem>> GetContactsAsync(int customerId, CancellationToken ct = default);
    Task<ApiResult<CustomerContactResponse>> CreateContactAsync(int customerId, CreateCustomerContactRequest req, CancellationToken ct = default);
    Task<ApiResult<CustomerContactResponse>> UpdateContactAsync(int customerId, int id, UpdateCustomerContactRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteContactAsync(int customerId, int id, CancellationToken ct = default);

    // ── Tax Profiles ──
    Task<PagedResult<CustomerTaxProfileListItem>> GetTaxProfilesAsync(int customerId, CancellationToken ct = default);
    Task<ApiResult<CustomerTaxProfileResponse>> CreateTaxProfileAsync(int customerId, CreateCustomerTaxProfileRequest req, CancellationToken ct = default);
    Task<ApiResult<CustomerTaxProfileResponse>> UpdateTaxProfileAsync(int customerId, int id, UpdateCustomerTaxProfileRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxProfileAsync(int customerId, int id, CancellationToken ct = default);

    // ── Bank Details ──
    Task<PagedResult<CustomerBankDetailListItem>> GetBankDetailsAsync(int customerId, CancellationToken ct = default);
    Task<ApiResult<CustomerBankDetailResponse>> CreateBankDetailAsync(int customerId, CreateCustomerBankDetailRequest req, CancellationToken ct = default);
    Task<ApiResult<CustomerBankDetailResponse>> UpdateBankDetailAsync(int customerId, int id, UpdateCustomerBankDetailRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteBankDetailAsync(int customerId, int id, CancellationToken ct = default);

    // ── Documents ──
    Task<PagedResult<CustomerDocumentListItem>> GetDocumentsAsync(int customerId, CancellationToken ct = default);
    Task<ApiResult<CustomerDocumentResponse>> CreateDocumentAsync(int customerId, CreateCustomerDocumentRequest req, CancellationToken ct = default);
    Task<ApiResult<CustomerDocumentResponse>> UpdateDocumentAsync(int customerId, int id, UpdateCustomerDocumentRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteDocumentAsync(int customerId, int id, CancellationToken ct = default);
}
