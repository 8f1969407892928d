/*
 * Keeps one pending share between OpenAsync and the user's choice. OpenAsync stores the download
 * delegate, the file name, the title and the message, clears the cached file and contact, and
 * shows the Sheet. Each tile hands one sender to RunAsync, which fetches the bytes, caches them
 * and passes them on. The sender's return value decides the outcome: null closes the sheet, and
 * any text is shown as a toast while the sheet stays open. The two input fields write into _phone
 * and _email, which WhatsApp and Email then read.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// Share choices for one file made on demand: the system share sheet, Downloads, a WhatsApp chat
/// or e-mail. The file is fetched once per opening, when a choice is made; the party lookup, when
/// given, pre-fills the phone and e-mail. Sending works as DocumentOutput does, on ShareService.
/// </summary>
public class ShareSheet : ComponentBase
{
    [Inject] private ShareService Share { get; set; } = null!;
    [Inject] private IApiClient Api { get; set; } = null!;
    [Inject] private ToastService Toasts { get; set; } = null!;

    /// <summary>
    /// _busy stops RunAsync from starting a second choice while one runs, and it disables every
    /// tile in the meantime.
    /// </summary>
    private bool _open, _busy;
    private Func<Task<byte[]>>? _download;
    /// <summary>
    /// The bytes cached for the current opening. OpenAsync resets them to null, so each opening
    /// fetches its own document.
    /// </summary>
    private byte[]? _file;
    private string _fileName = "", _title = "", _message = "";
    private string? _name, _phone, _email;

    public async Task OpenAsync(Func<Task<byte[]>> download, string fileName, string title, string message,
        Func<Task<(string name, string? email, string? phone)>>? party = null)
    {
        (_download, _file, _fileName, _title, _message) = (download, null, fileName, title, message);
        (_name, _phone, _email) = (null, null, null);
        _open = true;
        // The sheet renders before the party lookup, so it appears at once and the contact fields
        // fill in afterwards.
        StateHasChanged();
        if (party is null) return;
        // The delegate returns name, email, phone in that order, and the tuple assigns them to
        // match.
        try { (_name, _email, _phone) = await party(); }
        catch { /* No contact: the fields stay empty for the user to fill. */ }
        // A second render shows the fetched contact, or empty fields if the lookup threw.
        StateHasChanged();
    }

    /// <summary>Fetches the file (once) and runs one choice; its message, if any, is shown.</summary>
    private async Task RunAsync(Func<byte[], Task<string?>> send)
    {
        // Also returns quietly when OpenAsync has not been called yet, since there is nothing to
        // fetch.
        if (_busy || _download is null) return;
        _busy = true;
        try
        {
            // The ??= fetches only when nothing is cached. If the fetch throws, the assignment
            // never happens and _file stays null, so the next tap tries again.
            _file ??= await _download();
            // An empty array skips the sender and shows a message. The empty array stays cached,
            // so every later tap in this opening gives the same message.
            var said = _file is { Length: > 0 } ? await send(_file) : "The PDF could not be made.";
            if (said is not null) Toasts.Show(said);
            else _open = false;
        }
        catch (Exception ex) { Toasts.Error(ex.Message); }
        finally { _busy = false; }
    }

    /// <summary>
    /// Returns null when the share succeeds, which closes the sheet; when ShareFileAsync returns
    /// false the sheet stays open with a message.
    /// </summary>
    private async Task<string?> ShareFile(byte[] f)
        => await Share.ShareFileAsync(f, _fileName, _title) ? null : "The file could not be shared.";

    /// <summary>
    /// A non-null result from DownloadAsync is shown as the saved name, and null reports a failed
    /// save. Both cases return text, so the sheet stays open either way.
    /// </summary>
    private async Task<string?> Save(byte[] f)
        => await Share.DownloadAsync(f, _fileName) is { } saved ? $"Saved {saved} to Downloads." : "The file could not be saved.";

    private async Task<string?> WhatsApp(byte[] f)
    {
        // Tries to attach the file in WhatsApp directly first; when that works the sheet closes.
        if (await Share.WhatsAppFileAsync(f, _fileName, _message)) return null;
        // Otherwise it saves the file and opens a text chat to _phone, or to an empty number when
        // none is known, for the user to attach the file by hand.
        var saved = await Share.DownloadAsync(f, _fileName);
        await Share.WhatsAppTextAsync(_phone ?? "", _message);
        return saved is null ? null : $"Saved {saved}. Attach it in the WhatsApp chat.";
    }

    private async Task<string?> Email(byte[] f)
    {
        // Checked before any request, so a blank address returns a prompt and leaves the sheet
        // open for typing one.
        if (string.IsNullOrWhiteSpace(_email)) return "Enter an e-mail address.";
        // The message is HTML-encoded for the body, and the file travels as Base64 inside the
        // JSON, about a third larger: a 300 KB PDF goes as roughly 400 KB of text.
        var sent = await Api.PostAsync<object?>("api/email/send", new
        {
            to = _email, name = _name, subject = _title, body = System.Net.WebUtility.HtmlEncode(_message),
            attachmentBase64 = Convert.ToBase64String(f), attachmentName = _fileName
        });
        return sent.Success ? $"Email sent to {_email}." : sent.Message;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Sheet>(0);
        builder.AddComponentParameter(1, "Title", _title);
        builder.AddComponentParameter(2, "Open", _open);
        // Closing through the Sheet only clears _open; the cached file and contact stay until the
        // next OpenAsync.
        builder.AddComponentParameter(3, "OpenChanged", EventCallback.Factory.Create<bool>(this, (bool open) => _open = open));
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(c =>
        {
            c.OpenElement(0, "div");
            c.AddAttribute(1, "class", "grid-2");
            // Tile and Field each open a region at the sequence given here, so their inner
            // sequence numbers can restart at 0 without clashing.
            Tile(c, 2, "share", "Share", ShareFile);
            Tile(c, 3, "download", "Save to Downloads", Save);
            c.CloseElement();
            Field(c, 4, "tel", "WhatsApp number", _phone, v => _phone = v);
            Tile(c, 5, "send", "Send on WhatsApp", WhatsApp);
            Field(c, 6, "email", "E-mail", _email, v => _email = v);
            Tile(c, 7, "mail", "Send by e-mail", Email);
        }));
        builder.CloseComponent();
    }

    private void Tile(RenderTreeBuilder c, int seq, string icon, string label, Func<byte[], Task<string?>> send)
    {
        c.OpenRegion(seq);
        c.OpenElement(0, "button");
        c.AddAttribute(1, "type", "button");
        c.AddAttribute(2, "class", "tile");
        // disabled follows _busy at each render, so the tiles grey out while a choice runs and
        // come back when it ends.
        c.AddAttribute(3, "disabled", _busy);
        c.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RunAsync(send)));
        c.OpenElement(5, "span");
        c.AddAttribute(6, "class", "t-ic");
        c.OpenComponent<Icon>(7);
        c.AddComponentParameter(8, "Name", icon);
        c.CloseComponent();
        c.CloseElement();
        c.OpenElement(9, "span");
        c.AddAttribute(10, "class", "t-title");
        c.AddContent(11, label);
        c.CloseElement();
        c.CloseElement();
        c.CloseRegion();
    }

    private void Field(RenderTreeBuilder c, int seq, string type, string label, string? value, Action<string> set)
    {
        c.OpenRegion(seq);
        c.OpenElement(0, "input");
        c.AddAttribute(1, "class", "input mt");
        c.AddAttribute(2, "type", type);
        c.AddAttribute(3, "placeholder", label);
        c.AddAttribute(4, "aria-label", label);
        c.AddAttribute(5, "value", value);
        // A null event value is stored as an empty string. Email then treats it as blank, and
        // WhatsApp passes it as the number.
        c.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => set(e.Value?.ToString() ?? "")));
        c.CloseElement();
        c.CloseRegion();
    }
}
