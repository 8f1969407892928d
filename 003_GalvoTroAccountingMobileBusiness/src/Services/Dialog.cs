/*
 * Passes confirm prompts from callers to whichever UI subscribes. ConfirmAsync builds a
 * DialogRequest, raises Requested, and returns a task that completes only when a subscriber sets
 * the request's Result.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class DialogRequest
{
    public string Title { get; init; } = "";
    public string Message { get; init; } = "";
    public string ConfirmText { get; init; } = "Confirm";
    public string CancelText { get; init; } = "Cancel";
    public bool Danger { get; init; }
    public TaskCompletionSource<bool> Result { get; } = new();
}

/// <summary>
/// Confirm-style modal (Yes/No). A subscriber shows the dialog and resolves Result.
/// </summary>
public sealed class DialogService
{
    public event Action<DialogRequest>? Requested;

    public Task<bool> ConfirmAsync(string title, string message, string confirmText = "Confirm", bool danger = false)
    {
        var req = new DialogRequest { Title = title, Message = message, ConfirmText = confirmText, Danger = danger };
        // With no subscriber nothing ever completes Result, so an awaiting caller keeps waiting.
        Requested?.Invoke(req);
        return req.Result.Task;
    }
}
