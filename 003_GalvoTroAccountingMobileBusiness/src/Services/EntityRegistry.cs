using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Typed metadata for create/edit/delete (Journal spec: direct GL edit/delete).
/// </summary>
public sealed partial class EntityRegistry
{
    /// <summary>
    /// Returns null for an unregistered key rather than throwing.
    /// </summary>
    public EntityDef? Find(string key) => _defs.TryGetValue(key, out var d) ? d : null;

    /// <summary>The refusal of an entity this app only reads.</summary>
    static ApiResult<JsonElement> Ro(string message) => ApiResult<JsonElement>.Fail(message);

    /// <summary>
    /// Copies no payload, so the untyped result keeps only the success flag, message and errors.
    /// </summary>
    static ApiResult<JsonElement> Gone<T>(ApiResult<T> r) =>
        new()
        {
            Success = r.Success,
            Message = r.Message,
            Errors = r.Errors
        };
}
