/*
 * Backs a vendor list page that keeps a search term and tracks one vendor open for editing. The
 * list reloads from the injected service after every search, save, delete or close. Removing a
 * vendor takes two calls: the first only sets a confirmation flag. Failures are shown through the
 * shared UI state instead of being thrown.
 */
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages
{
    public partial class Vendors : ComponentBase
    {
        private List<Vendor> _items = new();
        private string _search = "";
        /// <summary>
        /// Null means no editor is open; New and Edit also clear any pending delete confirmation.
        /// </summary>
        private Vendor? _edit;
        private bool _confirm;

        [Inject] private VendorService Service { get; set; } = default!;
        [Inject] private UiState Ui { get; set; } = default!;

        protected override Task OnInitializedAsync() => Load();

        private async Task Load() => _items = await Service.SearchAsync(_search);
        /// <summary>
        /// A null input value becomes an empty search.
        /// </summary>
        private Task Search(ChangeEventArgs e) { _search = e.Value?.ToString() ?? ""; return Load(); }
        private void New() { _edit = new Vendor(); _confirm = false; }
        private void Edit(Vendor v) { _edit = v; _confirm = false; }
        private async Task Close() { _edit = null; await Load(); }

        private async Task Save()
        {
            // On failure _edit stays set, so the editor remains open; the list reloads either way.
            try { await Service.SaveAsync(_edit!); _edit = null; Ui.Show("Vendor saved."); }
            catch (Exception ex) { Ui.Error(ex.Message); }
            await Load();
        }

        private async Task Remove()
        {
            if (!_confirm) { _confirm = true; return; }
            try { await Service.DeleteAsync(_edit!.Id); _edit = null; Ui.Show("Vendor removed."); }
            catch (Exception ex) { Ui.Error(ex.Message); }
            await Load();
        }
    }
}
