/*
 * Appears when the data file could not be opened and offers ways back. It lists up to five safety
 * copies that BackupService finds on this PC, and each one has its own Restore button. It also
 * accepts a portable .dpmbak backup, picked through the platform file dialog or typed as a path,
 * together with its recovery password. Both restore routes go through Run: it clears the old
 * error, awaits the restore and raises OnRecovered, or keeps the failure message on screen. "Try
 * again" raises OnRecovered without restoring anything, so the parent can retry opening the file.
 */
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>Shown when the data file cannot be opened. Nothing is touched until the person chooses to restore, and the current file is kept aside either way.</summary>
public class RecoveryScreen : ComponentBase
{
    /// <summary>
    /// The text explaining why the data could not be opened, shown as it is under "What happened".
    /// </summary>
    [Parameter] public string Problem { get; set; } = "";
    /// <summary>
    /// Raised after a successful restore and also by the "Try again" button.
    /// </summary>
    [Parameter] public EventCallback OnRecovered { get; set; }

    [Inject] private BackupService Backup { get; set; }

    /// <summary>
    /// Starts as an empty list, so the count check in rendering never sees null.
    /// </summary>
    private IReadOnlyList<BackupFile> _copies = Array.Empty<BackupFile>();
    private string _file = "", _password = "", _error;
    private bool _busy;

    /// <summary>
    /// The safety copies are read once, when the component starts; a failed restore does not reload
    /// the list.
    /// </summary>
    protected override void OnInitialized() => _copies = Backup.SafetyCopies();

    /// <summary>
    /// Lets the person browse for a backup file instead of typing its path.
    /// </summary>
    private async Task Choose()
    {
        var path = await AppPlatform.PickBackupFileAsync(".dpmbak");
        // A null result leaves the path already in the box unchanged.
        if (path is not null) _file = path;
    }

    /// <summary>
    /// Each row's button passes its own copy's path here.
    /// </summary>
    private Task Restore(string path) => Run(() => Backup.RestoreSafetyCopyAsync(path));
    /// <summary>
    /// Surrounding spaces are trimmed from the typed path, but the password is passed exactly as
    /// entered.
    /// </summary>
    private Task RestoreFile() => Run(() => Backup.RestorePortableAsync(_file.Trim(), _password));

    private async Task Run(Func<Task> restore)
    {
        // Clearing the error first means a retry does not keep showing the previous failure.
        _busy = true; _error = null;
        try
        {
            await restore();
            // Reached only when the restore finished without throwing.
            await OnRecovered.InvokeAsync();
        }
        catch (Exception ex) { _error = ex.Message; }
        finally { _busy = false; }
    }

    /// <summary>
    /// Builds the screen: the problem text, the list of safety copies, the password-backup form,
    /// any error, and the action buttons.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hero");
        builder.AddMarkupContent(2, "<div class=\"hero-art\"><img src=\"logo.png\" alt=\"Norbeza\">\n        <h2>Let us get you back</h2>\n        <p>The app could not open your data. Nothing has been deleted: restoring keeps the current file aside.</p></div>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "hero-body");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "card hero-form");
        builder.AddMarkupContent(7, "<h3>What happened</h3>\n            ");
        builder.OpenElement(8, "p");
        builder.AddAttribute(9, "class", "small");
        builder.AddContent(10, Problem);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n            ");
        builder.AddMarkupContent(12, "<h3>Safety copies on this PC</h3>");
        // At most five copies are shown, in the order BackupService returned them.
        foreach (var copy in _copies.Take(5))
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "list-row");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "grow");
            // Shows the day, the abbreviated month name in the current culture, the year, and the
            // 24-hour time.
            builder.AddContent(17, copy.Taken.ToString("dd MMM yyyy, HH:mm"));
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n                    ");
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "type", "button");
            builder.AddAttribute(21, "class", "btn sm");
            builder.AddAttribute(22, "disabled", _busy);
            // The foreach variable is new on each pass, so every lambda keeps its own copy's path.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Restore(copy.Path)));
            builder.AddContent(24, "Restore");
            builder.CloseElement();
            builder.CloseElement();
        }
        // With no copies the loop draws nothing, and this line is shown in place of the list.
        if (_copies.Count == 0)
            builder.AddMarkupContent(25, "<p class=\"muted small\">There is no safety copy on this PC.</p>");
        builder.AddMarkupContent(26, "<h3 class=\"row end\">Or a password backup</h3>\n            ");
        builder.OpenElement(27, "label");
        builder.AddMarkupContent(28, "Backup file\n                ");
        builder.OpenElement(29, "span");
        builder.AddAttribute(30, "class", "row");
        builder.OpenElement(31, "input");
        builder.AddAttribute(32, "class", "grow");
        builder.AddAttribute(33, "placeholder", "Choose a .dpmbak file");
        builder.AddAttribute(34, "value", BindConverter.FormatValue(_file));
        // A typed path is stored when the field commits; a later Browse result replaces it.
        builder.AddAttribute(35, "onchange", EventCallback.Factory.CreateBinder(this, value => _file = value, _file));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.OpenElement(36, "button");
        builder.AddAttribute(37, "type", "button");
        builder.AddAttribute(38, "class", "btn sm");
        builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Choose));
        builder.AddContent(40, "Browse");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(41, "\n            ");
        builder.OpenElement(42, "label");
        builder.AddContent(43, "Recovery password");
        builder.OpenElement(44, "input");
        builder.AddAttribute(45, "type", "password");
        builder.AddAttribute(46, "value", BindConverter.FormatValue(_password));
        builder.AddAttribute(47, "onchange", EventCallback.Factory.CreateBinder(this, value => _password = value, _password));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        if (_error != null)
        {
            builder.OpenElement(48, "p");
            builder.AddAttribute(49, "class", "warn-text");
            builder.AddContent(50, _error);
            builder.CloseElement();
        }
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "row end");
        builder.OpenElement(53, "button");
        builder.AddAttribute(54, "type", "button");
        builder.AddAttribute(55, "class", "btn");
        // Both the Try again and Restore backup buttons are disabled while a restore is running.
        builder.AddAttribute(56, "disabled", _busy);
        builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRecovered.InvokeAsync()));
        builder.AddContent(58, "Try again");
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n                ");
        builder.OpenElement(60, "button");
        builder.AddAttribute(61, "type", "button");
        builder.AddAttribute(62, "class", "btn primary");
        builder.AddAttribute(63, "disabled", _busy);
        // Restores from the .dpmbak path and password in the form above.
        builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RestoreFile));
        builder.AddContent(65, "Restore backup");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
