using GalvoTro.Accounting.MiniBilling.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>
/// Keeps one screen that broke from painting the whole app with an error banner. What went wrong is written down, so telling the shop "go to the screen you were on" leaves something to read.
/// <para/>
/// Blazor's boundary only logs, which is enough on a web host where someone is watching the console; here it is the only record there is.
/// </summary>
public sealed class SafeBoundary : ErrorBoundary
{
    [Inject] private FileLog Log { get; set; } = null!;

    /// <summary>
    /// The base method is not called, so this log entry takes the place of Blazor's own logging.
    /// The boundary still shows its error content.
    /// </summary>
    protected override Task OnErrorAsync(Exception exception)
    {
        Log.Error("Screen", exception);
        return Task.CompletedTask;
    }
}
