/*
 * Declares the asynchronous contract for a single UPI collection record: fetch, create, cancel and
 * attach proof.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Upi;
using System.Net.Http;
using System.Net.Http.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IUpiHttpService
{
    Task<ApiResult<UpiCollectionDto>> GetAsync(int id, CancellationToken ct = default);
    Task<ApiResult<UpiCollectionDto>> CreateAsync(CreateUpiCollectionRequest request, CancellationToken ct = default);
    Task<ApiResult<UpiCollectionDto>> CancelAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// The picture goes in as raw bytes, along with its file name and MIME content type.
    /// </summary>
    Task<ApiResult<UpiCollectionDto>> AddProofAsync(int id, byte[] picture, string fileName, string contentType, CancellationToken ct = default);
}
