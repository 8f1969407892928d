/*
 * Shows a toggle that, once opened, fetches the product's options for the current warehouse from
 * the trade API and lets the user pick a pack size and count, or a variant. Each applied choice
 * goes to the parent as a LineChange through Changed. The product and warehouse that were fetched
 * are remembered, so a parameter change triggers a refetch only while the panel is open. Picking a
 * pack sets the count, total and pack price that ApplyPackAsync turns into a rate per base unit.
 */
using GalvoTro.Accounting.Model.DTOs.Trade;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Trade.UI.Components;

/// <summary>
/// Toggle at the end of a line row choosing units, variants, lots and serial numbers.
/// </summary>
public partial class LineOptions
{
    [Parameter] public int ProductId { get; set; }

    [Parameter] public int? WarehouseId { get; set; }

    [Parameter] public decimal Quantity { get; set; }

    [Parameter] public decimal Rate { get; set; }

    [Parameter] public int? VariantId { get; set; }

    [Parameter] public string? BatchNo { get; set; }

    [Parameter] public string? SerialNo { get; set; }

    [Parameter] public EventCallback<LineChange> Changed { get; set; }

    /// <summary>The free quantity offered by a buy-get scheme.</summary>
    [Parameter] public EventCallback<decimal> AddFree { get; set; }

    [Parameter] public bool Sales { get; set; } = true;

    [Parameter] public bool Lots { get; set; } = true;

    [Inject] private ITradeApi Api { get; set; } = default!;

    private LineOptionsDto? options;
    /// <summary>
    /// The product and warehouse key the current options were fetched for.
    /// </summary>
    private (int Product, int? Ware) loaded;
    private bool open;

    /// <summary>0 when the rate is per base unit, else a pack's id.</summary>
    private int packId;

    private decimal packs = 1;
    private decimal total;
    private decimal packRate;

    private PackChoice? Pack
        => options?.Packs.FirstOrDefault(p => p.Id == packId);

    private string Summary
        => string.Join(", ", new[]
        {
            options?.Variants.FirstOrDefault(v => v.Id == VariantId)?.Name,
            string.IsNullOrWhiteSpace(BatchNo) ? null : "Lot " + BatchNo,
            string.IsNullOrWhiteSpace(SerialNo) ? null : "Serial " + SerialNo
        }.Where(x => x != null));

    protected override async Task OnParametersSetAsync()
    {
        // A closed panel fetches nothing here; the next toggle loads fresh options instead.
        if (open && loaded != (ProductId, WarehouseId))
            await LoadAsync();
    }

    private async Task ToggleAsync()
    {
        open = !open;

        if (open)
            await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Clearing the pack and options before the await keeps stale choices from showing during
        // the call. On a failed reply, options stays null.
        loaded = (ProductId, WarehouseId);
        packId = 0;
        options = null;

        TradeResult<LineOptionsDto> reply
            = await Api.GetAsync<LineOptionsDto>($"api/trade/line-options?productId={ProductId}"
                + (WarehouseId is { } w ? $"&warehouseId={w}" : ""));

        if (reply.Success)
            options = reply.Data;
    }

    private void PickPack(ChangeEventArgs e)
    {
        // A value that doesn't parse falls back to 0, the base unit. Pack is then null, so packs,
        // total and packRate keep their old values.
        packId = int.TryParse(e.Value?.ToString(), out int id) ? id : 0;
        PackChoice? pack = Pack;

        if (pack is null)
            return;

        packs = 1;
        total = pack.Factor;

        // Sales lines use the pack's own price. Otherwise the line rate is scaled by the factor: a
        // rate of 2.50 and a factor of 12 give 30.00.
        packRate = Sales ? pack.Price : Math.Round(Rate * pack.Factor, 2);
    }

    private void PickCount(ChangeEventArgs e)
    {
        PackChoice? pack = Pack;

        // Input that doesn't parse leaves the previous count and total.
        if (pack is null || !decimal.TryParse(e.Value?.ToString(), System.Globalization.NumberStyles.Number,
            System.Globalization.CultureInfo.InvariantCulture, out decimal count))
            return;

        packs = count;
        total = count * pack.Factor;
    }

    /// <summary>
    /// Fills the line with the chosen packs, the description naming how many packs
    /// of which kind were taken.
    /// </summary>
    private async Task ApplyPackAsync()
    {
        PackChoice? pack = Pack;

        if (pack is null || total <= 0 || packs <= 0)
            return;

        await ApplyAsync(new LineChange
        {
            Quantity = total,
            Rate = Math.Round(packs * packRate / total, 4),
            Description = $"{options!.ProductName} - {TradeFormat.Qty(packs)} x {pack.Name}"
        });
    }

    private async Task PickVariantAsync(ChangeEventArgs e)
    {
        int? id = int.TryParse(e.Value?.ToString(), out int v) ? v : null;
        VariantChoice? variant = options?.Variants.FirstOrDefault(x => x.Id == id);
        // The surcharge of the variant set before this pick; 0 when there was none.
        decimal previous = options?.Variants.FirstOrDefault(x => x.Id == VariantId)?.AdditionalPrice ?? 0;
        decimal chosen = variant?.AdditionalPrice ?? 0;

        LineChange change = new()
        {
            SetVariant = true,
            VariantId = id,
            Description = variant is null ? options!.ProductName : $"{options!.ProductName} - {variant.Name}"
        };

        // Only sales lines swap surcharges. A rate of 10, a previous surcharge of 2 and a chosen
        // one of 3 give 11, floored at 0.
        if (Sales && chosen != previous)
            change.Rate = Math.Max(0, Rate - previous + chosen);

        await ApplyAsync(change);
    }

    private Task ApplyAsync(LineChange change)
        => Changed.InvokeAsync(change);
}
