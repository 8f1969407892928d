/*
 * Code-behind for the /trade/products page: it searches parts by number, loads a picked product's
 * extras, saves them, and adds or removes cross-references and schemes. Every request goes through
 * the inherited Run. Add and remove calls go through ChangeAsync, which reloads the product's
 * extras after a successful call.
 */
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI.Components;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Trade.UI.Pages;

[Route("/trade/products")]
public partial class ProductExtras : TradeScreen
{
    SchemeDto scheme = new SchemeDto();
    /// <summary>
    /// Null until a product is picked; saving and changing dereference it, so they need a loaded
    /// product.
    /// </summary>
    ProductExtrasDto? x;
    List<CrossRefDto>? parts;
    string number = "";
    string refNo = "";
    string? refNote;
    async Task SearchAsync() => parts = await Run(() => Api.GetAsync<List<CrossRefDto>>(
        "api/trade/parts?number=" + Uri.EscapeDataString(number.Trim())));
    /// <summary>
    /// Clears the previous product first, so a null pick leaves nothing shown.
    /// </summary>
    async Task PickAsync(Lookup.Item? item) { x = null; if (item != null) await LoadAsync(item.Id); }
    async Task LoadAsync(int productId) =>
        x = await Run(() => Api.GetAsync<ProductExtrasDto>($"api/trade/products/{productId}/extras"));
    async Task SaveAsync()
    {
        var saved = await Run(() => Api.PutAsync<ProductExtrasDto>($"api/trade/products/{x!.ProductId}/extras", x!),
            "Saved.");
        // A null result keeps the current edits on screen.
        if (saved != null) x = saved;
    }
    // Part numbers and schemes save immediately and reload the product's list.
    async Task ChangeAsync(Func<Task<TradeResult<bool>>> call)
    {
        // Captured before awaiting, so the reload targets this product even if x changes
        // meanwhile.
        var productId = x!.ProductId;
        if (await Run(call)) await LoadAsync(productId);
    }
    async Task AddRefAsync()
    {
        await ChangeAsync(() => Api.PostAsync<bool>("api/trade/cross-refs", new CrossRefDto
        {
            ProductId = x!.ProductId, RefNo = refNo, Note = refNote
        }));
        // Inputs are kept when Error is set, so the entry can be retried.
        if (Error == null) { refNo = ""; refNote = null; }
    }
    Task RemoveRefAsync(int id) => ChangeAsync(() => Api.DeleteAsync<bool>($"api/trade/cross-refs/{id}"));
    async Task AddSchemeAsync()
    {
        scheme.ProductId = x!.ProductId;
        await ChangeAsync(() => Api.PostAsync<bool>("api/trade/schemes", scheme));
        // A fresh scheme clears the form for the next entry.
        if (Error == null) scheme = new SchemeDto();
    }
    Task RemoveSchemeAsync(int id) => ChangeAsync(() => Api.DeleteAsync<bool>($"api/trade/schemes/{id}"));
}
