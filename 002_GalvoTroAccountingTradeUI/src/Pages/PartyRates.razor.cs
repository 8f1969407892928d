/*
 * Lets a user pick a customer, view its pricing, save its price list and agent, and add or remove
 * per-product rates. Save, add and remove all act on the loaded pricing's customer; add and remove
 * reload that pricing after success.
 */
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI.Components;

namespace GalvoTro.Accounting.Trade.UI.Pages;

public partial class PartyRates : TradeScreen
{
    private CustomerPricingDto? pricing;

    private async Task PickAsync(Lookup.Item? item)
    {
        // Cleared first so a null pick shows no stale pricing.
        pricing = null;
        if (item is not null)
            await LoadAsync(item.Id);
    }

    private Lookup? productBox;
    private int productId;
    private decimal rate;

    private async Task LoadAsync(int customerId)
    {
        pricing = await Run(() => Api.GetAsync<CustomerPricingDto>($"api/trade/customers/{customerId}/pricing"));
    }

    private async Task SaveAsync()
    {
        CustomerPricingDto? saved = await Run(() => Api.PutAsync<CustomerPricingDto>(
            $"api/trade/customers/{pricing!.CustomerId}/pricing",
            new SaveCustomerPricingRequest { PriceListId = pricing.PriceListId, AgentId = pricing.AgentId }), "Saved.");

        // Keeps the current pricing when no result comes back.
        if (saved is not null)
            pricing = saved;
    }

    private async Task AddAsync()
    {
        // Read before awaiting, so the reload targets this customer even if pricing changes
        // meanwhile.
        int partyId = pricing!.CustomerId;

        bool saved = await Run(() => Api.PostAsync<bool>("api/trade/party-rates", new SavePartyRateRequest
        {
            CustomerId = partyId,
            ProductId = productId,
            Rate = rate,
        }));

        if (!saved)
            return;

        // Reached only after a successful post, so a failed add keeps the entered product and
        // rate.
        productId = 0;
        rate = 0;
        productBox?.Clear();

        await LoadAsync(partyId);
        Notice = "Rate saved.";
    }

    private async Task RemoveAsync(int rateId)
    {
        int partyId = pricing!.CustomerId;

        if (await Run(() => Api.DeleteAsync<bool>($"api/trade/party-rates/{rateId}")))
            await LoadAsync(partyId);
    }
}
