using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// One step in a bill's action menu: how it looks, whether it is offered, and what it does.
/// </summary>
public sealed class DocAction
{
    public required string Label { get; init; }
    public string Icon { get; init; } = "check";
    public string Style { get; init; } = "";
    public string? ConfirmText { get; init; }              // asks before firing
    /// <summary>
    /// Shown for every document unless a condition is given.
    /// </summary>
    public Func<JsonElement, bool> Visible { get; init; } = _ => true;
    /// <summary>
    /// There is no working default, so each action has to set its own Run.
    /// </summary>
    public Func<int, Task<ApiResult<JsonElement>>> Run { get; init; } = null!;
    public Func<JsonElement, string?>? NavigateTo { get; init; }
    public string? SuccessText { get; init; }
}
