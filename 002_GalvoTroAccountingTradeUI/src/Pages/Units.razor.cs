using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Trade.UI.Components;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Trade.UI.Pages;

/// <summary>Packs / units of measure: a product is sold in a pack, and each pack knows how many
/// base units it holds. Stock stays in the base unit.</summary>
[Route("/trade/units")]
public partial class Units : TradeScreen
{
    private Lookup? productBox;
    private int productId;
    private string packName = "";
    private decimal factor;
    private decimal price;
    private string? barcode;
    private List<PosPackDto> packs = [];

    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        var list = await Run(() => Api.GetAsync<List<PosPackDto>>("api/Pos/packs"));
        // A null result keeps the list already on screen rather than emptying it.
        packs = list ?? packs;
    }

    private async Task SaveAsync()
    {
        var request = new SavePosPackRequest
        {
            ProductId = productId, PackName = packName, Factor = factor,
            SellingPrice = price, Barcode = barcode
        };
        // On a null result the form keeps its values, so the entry can be corrected and saved
        // again.
        if (await Run(() => Api.PostAsync<PosPackDto>("api/Pos/packs", request)) is null) return;

        // The form is emptied for the next pack.
        productId = 0;
        packName = "";
        factor = price = 0m;
        barcode = null;
        // Resetting productId alone would leave the old product showing in the lookup box.
        productBox?.Clear();
        await LoadAsync();
        Notice = "Pack saved.";
    }

    private async Task RemoveAsync(int id)
    {
        // The list is reloaded only when the delete returns a result.
        if (await Run(() => Api.DeleteAsync<object>($"api/Pos/packs/{id}")) is not null) await LoadAsync();
    }
}
