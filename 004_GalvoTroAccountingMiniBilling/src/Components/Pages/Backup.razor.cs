/*
 * A Blazor page at /backup lets the user set a recovery password, choose a folder for portable
 * backups and make one, restore from a .dpmbak file, and list or restore the safety copies kept on
 * the device. The page builds its markup by hand in BuildRenderTree, and its buttons call private
 * handlers. Most handlers pass their work to Run, which sets the busy flag, turns exceptions into
 * an error message and then reloads the safety copy list. Both restore paths need two clicks,
 * tracked through the shared _confirm field, and a successful restore goes through Done, which
 * forces a full reload at /orders.
 */
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared = GalvoTro.Accounting.MiniBilling.Components.Shared;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

[Route("/backup")]
public class Backup : ComponentBase
{
    /// <summary>
    /// The container assigns these injected services before OnInitializedAsync runs, and null! only
    /// keeps the compiler quiet until then.
    /// </summary>
    [Inject] private BackupService Service { get; set; } = null!;
    [Inject] private IPlatformProbe Platform { get; set; } = null!;
    [Inject] private UiState Ui { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;

    /// <summary>
    /// Settings being edited on the page. The folder input writes straight into ExtraFolder, so
    /// this object can hold unsaved changes until SaveFolder or BackUpNow persists it.
    /// </summary>
    private BackupSettings _prefs = new();
    /// <summary>
    /// Shown in the safety copy table. It is refreshed after every action that goes through Run.
    /// </summary>
    private IReadOnlyList<BackupFile> _copies = [];
    /// <summary>
    /// Compared in SetPassword and cleared only after the password is saved.
    /// </summary>
    private string _password = "", _repeat = "";
    private string _file = "";
    private string _restorePassword = "";
    /// <summary>
    /// Marks which restore is armed. Null means none, "file" means the password-backup restore, and
    /// any other value is a safety copy path. Because there is one field, arming row B after row A
    /// disarms A, so a click on B only arms it.
    /// </summary>
    private string? _confirm;
    /// <summary>
    /// While true, the render disables the Back up now and restore buttons.
    /// </summary>
    private bool _busy;

    protected override async Task OnInitializedAsync()
    {
        // If this await does not finish at once, the first render uses the empty settings from the
        // field initializer.
        _prefs = await Service.GetSettingsAsync();
        _copies = Service.SafetyCopies();
    }

    /// <summary>
    /// Errors are shown through Ui.Error instead of propagating, so the page stays usable after a
    /// failed action. The finally block always clears _busy and rereads the copies, because a
    /// restore or a new safety copy may change that list.
    /// </summary>
    private async Task Run(Func<Task> action)
    {
        _busy = true;
        try { await action(); }
        catch (Exception ex) { Ui.Error(ex.Message); }
        finally { _busy = false; _copies = Service.SafetyCopies(); }
    }

    private Task SetPassword() => Run(() =>
    {
        // Run catches this exception and shows it. The typed values stay in place so the user can
        // correct them.
        if (_password != _repeat) throw new ArgumentException("The two passwords are not the same.");
        Service.SetRecoveryPassword(_password);
        _password = _repeat = "";
        Ui.Show("Recovery password saved. Write it down somewhere safe.");
        // The work is synchronous, but Run expects a Func<Task>.
        return Task.CompletedTask;
    });

    /// <summary>
    /// A null result from the picker leaves the current folder unchanged. Nothing is saved here.
    /// </summary>
    private async Task PickFolder()
        => _prefs.ExtraFolder = await AppPlatform.PickFolderAsync() ?? _prefs.ExtraFolder;

    /// <summary>
    /// Works like PickFolder. The extension passed in sets which files the picker offers.
    /// </summary>
    private async Task PickFile()
        => _file = await AppPlatform.PickBackupFileAsync(".dpmbak") ?? _file;

    private Task SaveFolder() => Run(async () =>
    {
        await Service.SaveSettingsAsync(_prefs);
        Ui.Show("Saved.");
    });

    /// <summary>
    /// On Windows the saved extra folder is used, or the picker if none is set. A folder picked
    /// here is used for this one backup and is not stored in _prefs. On other platforms the default
    /// PDF folder is used.
    /// </summary>
    private Task BackUpNow() => Run(async () =>
    {
        var folder = AppPlatform.IsWindows
            ? string.IsNullOrWhiteSpace(_prefs.ExtraFolder) ? await AppPlatform.PickFolderAsync() : _prefs.ExtraFolder
            : Platform.DefaultPdfFolder;
        // Nothing was chosen, so the method ends without a message, and Run still clears the busy
        // flag.
        if (folder == null) return;
        // Saving first keeps a folder that was typed but never saved.
        await Service.SaveSettingsAsync(_prefs);
        var path = await Service.PortableBackupAsync(folder);
        // Reloading picks up the new LastPortableUtc, so the "Last password backup" line shows
        // this run.
        _prefs = await Service.GetSettingsAsync();
        // On the phone the folder is for saving the PDF to; point at the backup instead.
        if (!AppPlatform.IsWindows) await AppPlatform.RevealAsync(path);
        Ui.Show($"Backup written: {path}");
    });

    private Task CopyNow() => Run(async () =>
    {
        // The new copy shows up in the table because Run reloads _copies in its finally block.
        await Service.SafetyCopyAsync();
        Ui.Show("Safety copy taken.");
    });

    /// <summary>
    /// The first click only arms the restore and changes the button label. The second click does
    /// the work. If the restore throws, _confirm stays "file", so the next click tries again
    /// straight away.
    /// </summary>
    private Task Restore()
    {
        if (_confirm != "file") { _confirm = "file"; return Task.CompletedTask; }
        return Run(async () =>
        {
            // Surrounding whitespace is trimmed from a typed or pasted path. The password is
            // passed exactly as typed.
            await Service.RestorePortableAsync(_file.Trim(), _restorePassword);
            Done();
        });
    }

    /// <summary>
    /// Works like Restore, but the arming key is the copy's own path, so only that row asks for
    /// confirmation.
    /// </summary>
    private Task RestoreCopy(string path)
    {
        if (_confirm != path) { _confirm = path; return Task.CompletedTask; }
        return Run(async () =>
        {
            await Service.RestoreSafetyCopyAsync(path);
            Done();
        });
    }

    /// <summary>
    /// Runs only after a successful restore. With forceLoad the app reloads from scratch instead of
    /// routing on the client, so no state loaded before the restore survives.
    /// </summary>
    private void Done()
    {
        _confirm = null;
        _restorePassword = "";
        Ui.Show("Restored. Check the last bill number before billing.");
        Navigation.NavigateTo("/orders", forceLoad: true);
    }

    /// <summary>
    /// The sequence numbers are fixed literals tied to source positions, and the renderer diffs by
    /// them. Keep each number unique and constant when editing. Inside the copy loop the same
    /// numbers repeat on every row.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid2");

        // Recovery password
        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "card");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-head");
        builder.OpenElement(6, "span");
        // The dot turns "good" once a recovery password exists and shows "warn" until then.
        builder.AddAttribute(7, "class", "dot " + (Service.HasRecoveryPassword ? "good" : "warn"));
        builder.OpenComponent<Shared.Icon>(8);
        builder.AddComponentParameter(9, "Name", "lock");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(10, "<h3>Recovery password</h3>");
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n        ");
        builder.AddMarkupContent(12, "<p class=\"small muted\">A password backup opens on any PC with this password. If you forget it, the backup cannot be opened — write it down somewhere safe.</p>");
        if (Service.HasRecoveryPassword)
            builder.AddMarkupContent(13, "<p><span class=\"badge good\">Set</span> You can change it below.</p>");
        builder.OpenElement(14, "label");
        builder.AddContent(15, "New password (8 or more characters)");
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "type", "password");
        builder.AddAttribute(18, "autocomplete", "new-password");
        builder.AddAttribute(19, "value", _password);
        // The binder writes the new value on the change event. SetUpdatesAttributeName tells the
        // renderer that the binding updates the value attribute.
        builder.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, v => _password = v, _password));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n        ");
        builder.OpenElement(22, "label");
        builder.AddContent(23, "Type it again");
        builder.OpenElement(24, "input");
        builder.AddAttribute(25, "type", "password");
        builder.AddAttribute(26, "autocomplete", "new-password");
        builder.AddAttribute(27, "value", _repeat);
        builder.AddAttribute(28, "onchange", EventCallback.Factory.CreateBinder(this, v => _repeat = v, _repeat));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(29, "\n        ");
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "row end");
        builder.OpenElement(32, "button");
        builder.AddAttribute(33, "type", "button");
        builder.AddAttribute(34, "class", "btn primary");
        builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetPassword));
        builder.AddContent(36, "Save password");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n\n    ");

        // Back up
        builder.OpenElement(38, "section");
        builder.AddAttribute(39, "class", "card");
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "card-head");
        builder.OpenElement(42, "span");
        builder.AddAttribute(43, "class", "dot");
        builder.OpenComponent<Shared.Icon>(44);
        builder.AddComponentParameter(45, "Name", "archive");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(46, "<h3>Back up</h3>");
        builder.CloseElement();
        // Only Windows gets the folder field and the Save folder button. Other platforms see
        // advice to move the file off the phone.
        if (AppPlatform.IsWindows)
        {
            builder.AddMarkupContent(47, "<p class=\"small muted\">Choose a pen drive or a cloud-synced folder. The app then writes a backup there every day by itself.</p>\n            ");
            builder.OpenElement(48, "label");
            builder.AddMarkupContent(49, "Folder for daily backups\n                ");
            builder.OpenElement(50, "span");
            builder.AddAttribute(51, "class", "row");
            builder.OpenElement(52, "input");
            builder.AddAttribute(53, "class", "grow");
            builder.AddAttribute(54, "placeholder", "Not chosen");
            builder.AddAttribute(55, "value", _prefs.ExtraFolder);
            // This writes into _prefs directly, so a later Back up now saves the typed folder
            // together with the backup.
            builder.AddAttribute(56, "onchange", EventCallback.Factory.CreateBinder(this, v => _prefs.ExtraFolder = v, _prefs.ExtraFolder));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(57, "button");
            builder.AddAttribute(58, "type", "button");
            builder.AddAttribute(59, "class", "btn sm");
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickFolder));
            builder.OpenComponent<Shared.Icon>(61);
            builder.AddComponentParameter(62, "Name", "folder");
            builder.CloseComponent();
            builder.AddContent(63, "Browse");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(64, "<p class=\"small muted\">After the backup is made, save it to Drive or send it to yourself. Keep it outside this phone.</p>");
        }
        builder.OpenElement(65, "p");
        builder.AddAttribute(66, "class", "small muted");
        // The stored time is treated as UTC and shown as local time (day, short month, four-digit
        // year, 24-hour time). Null means no portable backup has been made yet.
        builder.AddContent(67, _prefs.LastPortableUtc is { } last
            ? $"Last password backup: {last.ToLocalTime():dd MMM yyyy, HH:mm}"
            : "No password backup yet.");
        builder.CloseElement();
        builder.AddMarkupContent(68, "\n        ");
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "row end");
        if (AppPlatform.IsWindows)
        {
            builder.OpenElement(71, "button");
            builder.AddAttribute(72, "type", "button");
            builder.AddAttribute(73, "class", "btn");
            builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveFolder));
            builder.AddContent(75, "Save folder");
            builder.CloseElement();
        }
        builder.OpenElement(76, "button");
        builder.AddAttribute(77, "type", "button");
        builder.AddAttribute(78, "class", "btn primary");
        // Disabled while an action runs or when no recovery password has been set.
        builder.AddAttribute(79, "disabled", _busy || !Service.HasRecoveryPassword);
        builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackUpNow));
        builder.AddContent(81, "Back up now");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(82, "\n\n    ");

        // Restore a password backup
        builder.OpenElement(83, "section");
        builder.AddAttribute(84, "class", "card");
        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "card-head");
        builder.OpenElement(87, "span");
        builder.AddAttribute(88, "class", "dot warn");
        builder.OpenComponent<Shared.Icon>(89);
        builder.AddComponentParameter(90, "Name", "refresh");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(91, "<h3>Restore a password backup</h3>");
        builder.CloseElement();
        builder.AddMarkupContent(92, "\n        ");
        builder.AddMarkupContent(93, "<p class=\"small muted\">This replaces the data on this PC. The current data is kept aside first.</p>\n        ");
        builder.OpenElement(94, "label");
        builder.AddMarkupContent(95, "Backup file\n            ");
        builder.OpenElement(96, "span");
        builder.AddAttribute(97, "class", "row");
        builder.OpenElement(98, "input");
        builder.AddAttribute(99, "class", "grow");
        builder.AddAttribute(100, "placeholder", "Choose a .dpmbak file");
        builder.AddAttribute(101, "value", _file);
        builder.AddAttribute(102, "onchange", EventCallback.Factory.CreateBinder(this, v => _file = v, _file));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.OpenElement(103, "button");
        builder.AddAttribute(104, "type", "button");
        builder.AddAttribute(105, "class", "btn sm");
        builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickFile));
        builder.OpenComponent<Shared.Icon>(107);
        builder.AddComponentParameter(108, "Name", "folder");
        builder.CloseComponent();
        builder.AddContent(109, "Browse");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(110, "\n        ");
        builder.OpenElement(111, "label");
        builder.AddContent(112, "Recovery password");
        builder.OpenElement(113, "input");
        builder.AddAttribute(114, "type", "password");
        builder.AddAttribute(115, "value", _restorePassword);
        builder.AddAttribute(116, "onchange", EventCallback.Factory.CreateBinder(this, v => _restorePassword = v, _restorePassword));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(117, "\n        ");
        builder.OpenElement(118, "div");
        builder.AddAttribute(119, "class", "row end");
        builder.OpenElement(120, "button");
        builder.AddAttribute(121, "type", "button");
        builder.AddAttribute(122, "class", "btn danger");
        builder.AddAttribute(123, "disabled", _busy);
        builder.AddAttribute(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Restore));
        // The label shows that the next click will replace the data.
        builder.AddContent(125, _confirm == "file" ? "Confirm: replace my data" : "Restore");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(126, "\n\n");

        // Safety copies on this device
        builder.OpenElement(127, "section");
        builder.AddAttribute(128, "class", "card table-card");
        builder.AddAttribute(129, "style", "margin-top:14px");
        builder.OpenElement(130, "table");
        builder.AddMarkupContent(131, "<thead><tr><th>Safety copy on this PC</th><th class=\"num\">Size</th><th></th></tr></thead>\n        ");
        builder.OpenElement(132, "tbody");
        // Each BackupFile becomes one row, in the order the service returned them.
        foreach (var copy in _copies)
        {
            builder.OpenElement(133, "tr");
            builder.OpenElement(134, "td");
            // Taken is formatted as it stands, with no time-zone conversion.
            builder.AddContent(135, copy.Taken.ToString("dd MMM yyyy, HH:mm"));
            builder.CloseElement();
            builder.OpenElement(136, "td");
            builder.AddAttribute(137, "class", "num");
            // The size is divided as a double and rounded with N0. For example, 1,536,000 bytes
            // becomes 1500 and prints as "1,500" (the separator depends on the culture).
            builder.AddContent(138, (copy.Bytes / 1024d).ToString("N0"));
            builder.AddContent(139, " KB");
            builder.CloseElement();
            builder.AddMarkupContent(140, "\n                    ");
            builder.OpenElement(141, "td");
            builder.AddAttribute(142, "class", "num");
            builder.OpenElement(143, "button");
            builder.AddAttribute(144, "type", "button");
            builder.AddAttribute(145, "class", "link");
            builder.AddAttribute(146, "disabled", _busy);
            // Each loop iteration has its own copy variable, so each row's lambda passes that
            // row's path.
            builder.AddAttribute(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RestoreCopy(copy.Path)));
            // Only the row whose path matches _confirm shows the confirm label.
            builder.AddContent(148, _confirm == copy.Path ? "Confirm restore" : "Restore");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(149, "\n    ");
        builder.OpenElement(150, "div");
        builder.AddAttribute(151, "class", "row end");
        builder.AddAttribute(152, "style", "padding:0 14px 12px");
        builder.OpenElement(153, "button");
        builder.AddAttribute(154, "type", "button");
        builder.AddAttribute(155, "class", "btn sm");
        // Takes a safety copy at once, outside the daily routine.
        builder.AddAttribute(156, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyNow));
        builder.AddContent(157, "Take a safety copy now");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
