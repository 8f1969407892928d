/*
 * Declares the generic HTTP client the services build on. It has typed GET, paged GET, POST,
 * multipart POST, PUT and DELETE calls that return ApiResult or PagedResult, raw byte downloads,
 * and helpers for query strings and the base URL.
 */
using System.Net.Http;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public interface IApiClient
    {
        Task<ApiResult<T>> GetAsync<T>(string endpoint, CancellationToken ct = default);
        Task<PagedResult<T>> GetPagedAsync<T>(string endpoint, CancellationToken ct = default);
        Task<ApiResult<T>> PostAsync<T>(string endpoint, object? data = null, CancellationToken ct = default);
        /// <summary>
        /// Takes ready-made multipart content, which is why System.Net.Http is imported.
        /// </summary>
        Task<ApiResult<T>> PostMultipartAsync<T>(string endpoint, MultipartFormDataContent content, CancellationToken ct = default);
        Task<ApiResult<T>> PutAsync<T>(string endpoint, object data, CancellationToken ct = default);
        Task<ApiResult<T>> DeleteAsync<T>(string endpoint, CancellationToken ct = default);
        Task<byte[]> GetBytesAsync(string endpoint, CancellationToken ct = default);
        Task<byte[]> PostForBytesAsync(string endpoint, object? data, CancellationToken ct = default);
        string BuildQuery(string endpoint, Dictionary<string, string> queryParams);
        string GetBaseUrl();
    }
}
