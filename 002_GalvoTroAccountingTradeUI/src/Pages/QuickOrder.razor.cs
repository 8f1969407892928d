/*
 * Drives a keyboard-first order entry screen for either sales or purchases: choose a party, add
 * product lines, review, then place the order. The Side parameter picks the purchase or sales
 * flow, and the party, product and order calls all send that choice. Party and product loads share
 * one turn counter, so only the latest reply is applied. Enter waits for any pending search before
 * acting on the list. Handlers ask for focus by storing a delegate, which the next render uses
 * once and then clears.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Model.Printing;
using System.Globalization;

namespace GalvoTro.Accounting.Trade.UI.Pages;

/// Three steps (who, what, review) and a done page, with the focus moving
/// along the flow. Type, Enter. Arrows move, Enter picks. Escape steps back.
/// Numbers are bound as text because Blazor's number binding refuses letters,
/// commas and empty boxes, taking the keystroke with it.
public partial class QuickOrder : TradeScreen
{
    [Parameter] public string Side { get; set; }

    /// <summary>
    /// Any casing of "purchase" selects the purchase side; null or any other value gives the sales
    /// side.
    /// </summary>
    bool Purchase => string.Equals(Side, "purchase", StringComparison.OrdinalIgnoreCase);
    string PartyWord => Purchase ? "Vendor" : "Customer";
    string Flag => Purchase ? "true" : "false";

    sealed class Line
    {
        public int ProductId;
        public string Name = "";
        public decimal Quantity, Rate, TaxPercent;
        /// <summary>
        /// Amount is rounded before tax is applied, and the tax is rounded too: 3 × 1.333 = 3.999
        /// becomes 4.00, and 18% tax adds 0.72, for a Total of 4.72.
        /// </summary>
        public decimal Amount => Math.Round(Quantity * Rate, 2);
        public decimal Total => Amount + Math.Round(Amount * TaxPercent / 100, 2);
    }

    readonly List<Line> lines = new();
    List<QuickPartyDto> parties = new();
    List<QuickProductDto> products = new();
    QuickPartyDto party;
    QuickProductDto chosen;
    QuickOrderResult placed;
    int step = 1;
    /// <summary>
    /// turn counts the loads started so far; cursor is the highlighted row in whichever list is
    /// showing.
    /// </summary>
    int cursor, turn;
    string email;
    string partyText = "", productText = "", addName = "", addPhone = "";
    string quantity, rate, paper = "a4", loadedSide;
    /// <summary>
    /// Sent as ClientRequestId, so placing again within the same flow repeats the same key.
    /// </summary>
    string requestKey = Guid.NewGuid().ToString("N");
    ElementReference partySearch, newName, newPhone, productSearch,
        quantityBox, rateBox, placeButton, newButton;
    Func<ElementReference> focus;
    Task searching = Task.CompletedTask;

    protected override async Task OnParametersSetAsync()
    {
        // Only a real change of Side resets the screen, with null treated as empty, so a re-render
        // with the same side keeps the order in progress.
        if (loadedSide == (Side ?? "")) return;
        loadedSide = Side ?? "";
        Restart();
        await LoadPartiesAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (focus is null) return;
        var wanted = focus;
        // The delegate is cleared before the await, so a render during focusing does not focus
        // again; a focus failure, such as an element that is not rendered, is ignored.
        focus = null;
        // The keyboard follows the flow: into the field first, so you type
        // straight away. Tab down to the button at the end.
        try { await wanted().FocusAsync(); } catch (Exception) { }
    }

    void Go(int to)
    {
        step = to;
        cursor = 0;
        Error = null;
        Notice = null;
        focus = to switch
        {
            1 => () => partySearch,
            2 => () => productSearch,
            3 => () => placeButton,
            _ => () => newButton
        };
    }

    void Restart()
    {
        lines.Clear();
        products = new();
        party = null; chosen = null; placed = null;
        partyText = productText = addName = addPhone = "";
        // A new key marks the next order as a separate attempt.
        requestKey = Guid.NewGuid().ToString("N");
        Go(1);
    }

    async Task LoadPartiesAsync()
    {
        // Party and product loads share this stamp, so starting either one discards the reply of
        // any earlier load.
        var mine = ++turn;
        var result = await Api.GetAsync<List<QuickPartyDto>>(
            $"api/quick-order/parties?purchase={Flag}&search={Uri.EscapeDataString(partyText.Trim())}");
        if (mine != turn) return;
        // On failure the list is emptied and the server message is shown.
        parties = result.Success ? result.Data ?? new() : new();
        if (!result.Success) Error = result.Message;
        cursor = 0;
    }

    async Task SearchPartiesAsync(ChangeEventArgs e)
    {
        partyText = e.Value?.ToString() ?? "";
        // A phone number answers "add one", so seed that panel instead of
        // leaving the keystrokes stranded in a search box.
        var digits = partyText.Trim();
        // "0712345" is all digits, so it fills addPhone; "Ann Lee" fills addName; empty text fills
        // neither.
        var phone = digits.Length > 0 && digits.All(char.IsAsciiDigit);
        addName = phone ? "" : digits;
        addPhone = phone ? digits : "";
        // Kept so that the Enter handlers can wait for this search to finish.
        searching = LoadPartiesAsync();
        await searching;
    }

    void Move(KeyboardEventArgs e, int count)
    {
        if (count == 0) return;
        // Wraps in both directions: down from the last row goes to 0, and up from row 0 goes to
        // count - 1.
        if (e.Key == "ArrowDown") cursor = (cursor + 1) % count;
        else if (e.Key == "ArrowUp") cursor = (cursor + count - 1) % count;
    }

    async Task PartyKeyAsync(KeyboardEventArgs e)
    {
        Move(e, parties.Count);
        if (e.Key != "Enter") return;
        // Waiting lets Enter pick from the results for the text as typed; the step check stops a
        // second pick if the step changed meanwhile.
        await searching;
        if (step != 1) return;
        if (parties.Count > 0) await TakePartyAsync(parties[cursor]);
        else if (partyText.Trim().Length > 0)
            focus = addName.Length > 0 ? () => newPhone : () => newName;
    }

    async Task NewPartyKeyAsync(KeyboardEventArgs e)
    {
        if (e.Key != "Enter") return;
        // Each Enter moves to the first empty field and only posts once both fields are filled.
        if (addName.Trim().Length == 0) focus = () => newName;
        else if (addPhone.Trim().Length == 0) focus = () => newPhone;
        else await AddPartyAsync();
    }

    async Task AddPartyAsync()
    {
        var made = await Run(() => Api.PostAsync<QuickPartyDto>("api/quick-order/parties",
            new QuickPartyRequest { Purchase = Purchase, Name = addName, Phone = addPhone }));
        if (made is not null) await TakePartyAsync(made);
    }

    async Task TakePartyAsync(QuickPartyDto p)
    {
        party = p;
        // The party's email is taken as the starting send address.
        email = p.Email;
        Go(2);
        await LoadProductsAsync();
    }

    async Task LoadProductsAsync()
    {
        var mine = ++turn;
        var result = await Api.GetAsync<List<QuickProductDto>>(
            $"api/quick-order/products?purchase={Flag}&partyId={party.Id}&search={Uri.EscapeDataString(productText.Trim())}");
        if (mine != turn) return;
        products = result.Success ? result.Data ?? new() : new();
        if (!result.Success) Error = result.Message;
        cursor = 0;
    }

    async Task SearchProductsAsync(ChangeEventArgs e)
    {
        productText = e.Value?.ToString() ?? "";
        searching = LoadProductsAsync();
        await searching;
    }

    async Task ProductKeyAsync(KeyboardEventArgs e)
    {
        Move(e, products.Count);
        if (e.Key != "Enter") return;
        // Enter from the empty search means "done with items".
        if (productText.Trim().Length == 0 && lines.Count > 0 && cursor == 0)
        {
            Review();
            return;
        }
        await searching;
        // A non-null chosen means a product card is already open, so Enter is ignored here.
        if (chosen is not null || step != 2) return;
        if (products.Count > 0) Choose(products[cursor]);
    }

    void Choose(QuickProductDto p)
    {
        chosen = p;
        // The rate box is cleared so the product's stored rate applies, if it has one.
        quantity = "1";
        rate = null;
        Error = null;
        focus = () => quantityBox;
    }

    static decimal Number(string text)
        => decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : 0;

    void QuantityKeyAsync(KeyboardEventArgs e)
    {
        if (e.Key != "Enter") return;
        // A product without a stored rate first sends focus to the rate box.
        if (chosen.Rate == null && Number(rate) <= 0)
            focus = () => rateBox;
        else
            AddLine();
    }

    void RateKeyAsync(KeyboardEventArgs e)
    {
        if (e.Key == "Enter") AddLine();
    }

    void AddLine()
    {
        var product = chosen;
        var qty = Number(quantity);
        // A stored product rate takes precedence over any typed rate.
        var value = product.Rate ?? Number(rate);
        if (qty <= 0)
        {
            Error = "Enter a quantity.";
            focus = () => quantityBox;
            return;
        }
        if (value <= 0)
        {
            Error = "Enter a price.";
            focus = () => rateBox;
            return;
        }
        // Adding a product already in the list only raises its quantity; the existing rate is
        // kept.
        var existing = lines.FirstOrDefault(l => l.ProductId == product.Id);
        if (existing is null)
        {
            lines.Add(new Line
            {
                ProductId = product.Id, Name = product.Name,
                Quantity = qty, Rate = value, TaxPercent = product.TaxPercent
            });
        }
        else existing.Quantity += qty;

        chosen = null;
        productText = "";
        cursor = 0;
        Error = null;
        // Straight back to searching, ready for the next item.
        focus = () => productSearch;
        // Reload the list for the now empty search.
        _ = InvokeAsync(async () => { await LoadProductsAsync(); StateHasChanged(); });
    }

    void Review()
    {
        if (lines.Count > 0) Go(3);
    }

    void OnEscape(KeyboardEventArgs e)
    {
        if (e.Key != "Escape") return;
        // Escape first closes an open product card, then steps back one step; steps 1 and 4 ignore
        // it.
        if (chosen is not null)
        {
            chosen = null;
            focus = () => productSearch;
        }
        else if (step is 2 or 3)
            Go(step - 1);
    }

    async Task PlaceAsync()
    {
        // Ignores presses while a request is running.
        if (Busy) return;
        var result = await Run(() =>
            Api.PostAsync<QuickOrderResult>("api/quick-order", new QuickOrderRequest
            {
                Purchase = Purchase,
                PartyId = party.Id,
                ClientRequestId = requestKey,
                Lines = lines.Select(l => new QuickOrderLine
                {
                    ProductId = l.ProductId, Quantity = l.Quantity, Rate = l.Rate
                }).ToList()
            }));
        // A null result leaves the review step showing, so a retry sends the same request key.
        if (result is null) return;
        placed = result;
        Go(4);
    }

    static string Initials(string name)
    {
        var words = name.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "?";
        // "ann lee" gives "AL" and "ann" gives "A".
        var pair = words.Length == 1 ? words[0][..1] : $"{words[0][0]}{words[1][0]}";
        return pair.ToUpperInvariant();
    }

    // The same colour for the same name, so rows stay findable without anyone
    // having to read. Deliberately soft: it's a hint, not an indicator.
    static int Hue(string name) => name.Aggregate(0, (hue, c) => (hue * 31 + c) % 360);

    void Step(int by)
    {
        // The result never goes below 1: "2.5" plus 1 gives "3.5", "1" minus 1 stays "1", and
        // unreadable text counts as 0, so plus 1 gives "1". Up to three decimals are kept.
        quantity = Math.Max(1, Number(quantity) + by)
            .ToString("0.###", CultureInfo.InvariantCulture);
        focus = () => quantityBox;
    }

    // A shelf picture is a chore nobody does twice, so it lives on the card
    // where the eye already is.
    bool uploading;

    async Task UploadAsync(InputFileChangeEventArgs e)
    {
        var product = chosen;
        // Bars overlapping uploads and uploads with no open product card.
        if (product is null || uploading) return;
        uploading = true;
        Error = null;
        try
        {
            // The browser re-encodes the picture as a JPEG fitting within 600×600; the read is
            // capped at 2 MB, and a larger file throws into the catch below.
            var browser = await e.File.RequestImageFileAsync("image/jpeg", 600, 600);
            using var memory = new MemoryStream();
            await using (var stream = browser.OpenReadStream(2 * 1024 * 1024))
                await stream.CopyToAsync(memory);

            var result = await Api.PostAsync<string>(
                $"api/quick-order/products/{product.Id}/image",
                new QuickImageRequest { Base64 = Convert.ToBase64String(memory.ToArray()) });
            // The returned URL is written onto the chosen product so its card shows the picture.
            if (result.Success) product.ImageUrl = result.Data;
            else Error = result.Message;
        }
        catch (Exception)
        {
            Error = "That picture could not be added.";
        }
        finally
        {
            uploading = false;
            // Focus returns to quantity whether the upload succeeded or not.
            focus = () => quantityBox;
        }
    }

    async Task SendAsync(Task<string> action)
    {
        Error = null;
        // The text the action returns is shown as the notice.
        Notice = await action;
    }

    /// <summary>
    /// These members read placed, so they only work after an order has been placed.
    /// </summary>
    string PdfUrl => $"api/{(Purchase ? "purchase" : "sales")}/orders/{placed.Id}/pdf?paper={paper}";
    string FileName => placed.DocumentNo + ".pdf";
    string ShareText => "Order " + placed.DocumentNo + " of " + TradeFormat.Money(placed.GrandTotal);
}
