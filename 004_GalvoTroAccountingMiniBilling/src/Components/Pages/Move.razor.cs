/*
 * Exports data through the migration service into the platform's default PDF folder, protected by
 * a password that must be typed twice and optionally including history, then reveals the resulting
 * path. It also sets or clears the licence's moved flag. Both of those actions need two clicks,
 * tracked by the shared _confirm flag. Failures are shown through the UI state's error message.
 */
namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;

public partial class Move : ComponentBase
{
    [Inject]
    private MigrationService Migration { get; set; } = null!;
    [Inject]
    private LicenceService Licence { get; set; } = null!;
    [Inject]
    private IPlatformProbe Platform { get; set; } = null!;
    [Inject]
    private UiState Ui { get; set; } = null!;

    private string _password = "";
    private string _repeat = "";
    private bool _history;
    private bool _busy;
    /// <summary>
    /// Shared by Close and Undo: the first click of either only arms this flag, and the next click
    /// of either applies its change and disarms it.
    /// </summary>
    private bool _confirm;
    private MigrationSummary? _done;

    private async Task Export()
    {
        _busy = true;
        try
        {
            // A mismatch is thrown instead of returned, so the catch below reports it like an
            // export failure, and finally still clears _busy.
            if (_password != _repeat)
            {
                throw new ArgumentException("The two passwords are not the same.");
            }

            var summary = await Migration.ExportAsync(Platform.DefaultPdfFolder, _password, _history);
            _done = summary;
            // The passwords are cleared only after a successful export; if the export fails they
            // stay in the fields for a retry.
            _password = _repeat = "";
            await AppPlatform.RevealAsync(_done.Path);
        }
        catch (Exception e)
        {
            Ui.Error(e.Message);
        }
        finally
        {
            // Runs on success and failure, so the page never stays marked busy after an error.
            _busy = false;
        }
    }

    private void Close()
    {
        if (!_confirm)
        {
            _confirm = true;
            return;
        }

        Licence.SetMoved(true);
        _confirm = false;
    }

    private void Undo()
    {
        if (!_confirm)
        {
            _confirm = true;
            return;
        }

        Licence.SetMoved(false);
        _confirm = false;
    }
}
