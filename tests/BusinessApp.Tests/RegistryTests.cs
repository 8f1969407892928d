/*
 * Tests EntityRegistry and DocRegistry, which map string keys to master and document definitions
 * built over the app's HTTP services. The Entities and Docs helpers build the registries on a
 * signed-in ApiClient. The tests call definition delegates such as List, Create, Get, Delete,
 * FromOrder and Update, then read the requests the fake Api recorded. They check query building,
 * conversion of a form into a request, kept failure messages, next document numbers, date trimming
 * on edit, and which actions a document offers in a given state.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace BusinessApp.Tests;

public class RegistryTests
{
    /// <summary>
    /// Builds every HTTP service the master definitions use on the same client, plus the
    /// AuthService.
    /// </summary>
    static EntityRegistry Entities(IApiClient api, AuthService auth) => new(
        new CustomerHttpService(api), new VendorHttpService(api), new AccountingMastersHttpService(api),
        new CommercialHttpService(api), new BankingHttpService(api), new ExtraMastersService(api), new BrandHttpService(api),
        new ProductAttributeHttpService(api), new ProductMediaHttpService(api), new ProductHttpService(api),
        new StoreCollectionHttpService(api), new InventoryHttpService(api), new OrganizationHttpService(api), auth);

    static DocRegistry Docs(IApiClient api) => new(new SalesHttpService(api), new PurchaseHttpService(api), new QuotationHttpService(api));

    static JsonElement El(object o) => JsonSerializer.SerializeToElement(o);

    [Fact]
    public async Task A_master_lists_pages_and_saves_the_form_as_its_request()
    {
        var (auth, api) = await Device.SignedInAsync();
        var customer = Entities(api, auth).Find("Customer")!;
        // The paging arguments mean page 1 of 2, with 21 records in total.
        Api.On("GET /api/Customer", 200, Api.Paged([new { id = 4, legalName = "Shah & Sons", customerCode = "C4", gstin = (string?)null }], 1, 2, 21));
        Api.On("POST /api/Customer", r => (200, Api.Ok(new { id = 5, legalName = "Rao" })));

        var page = await customer.List("shah", 1, 20);
        // Form values arrive as typed strings. creditLimit "5000" must reach the request as the
        // number 5000, and the empty creditDays must be left out.
        var created = await customer.Create(new JsonObject
        {
            ["customerCode"] = "C5", ["legalName"] = "Rao", ["creditLimit"] = "5000", ["creditDays"] = "", ["isActive"] = true,
        });

        // List builds search, page and pageSize into the query in that order.
        Assert.Equal("?search=shah&page=1&pageSize=20", Api.Calls.First(c => c.Method == "GET" && c.Path == "/api/Customer").Query);
        Assert.Equal((1, 2, 21), (page.Page, page.TotalPages, page.Total));
        // For customers, the item title is the legal name and the subtitle is the code.
        Assert.Equal("Shah & Sons", customer.ItemTitle(page.Items[0]));
        Assert.Equal("C4", customer.ItemSub(page.Items[0]));
        Assert.True(created.Success);
        Assert.Equal(5, created.Data.GetProperty("id").GetInt32());
        var body = JsonNode.Parse(Api.Calls.Single(c => c.Method == "POST" && c.Path == "/api/Customer").Body)!;
        Assert.Equal(5000m, body["creditLimit"]!.GetValue<decimal>());
        Assert.Null(body["creditDays"]);
        Assert.Equal("Rao", body["legalName"]!.GetValue<string>());
        // An unknown key gives null.
        Assert.Null(Entities(api, auth).Find("no-such-master"));
    }

    [Fact]
    public async Task A_failed_call_keeps_its_message_and_an_absent_page_is_a_failure()
    {
        var (auth, api) = await Device.SignedInAsync();
        // The lower-case key is expected to find the same master as "Customer".
        var customer = Entities(api, auth).Find("customer")!;
        Api.On("GET /api/Customer/9", 404, new { success = false, message = "Customer not found" });
        // A 409 with an empty message but an errors array. J.Error is then expected to return the
        // errors entry instead of the fallback text.
        Api.On("DELETE /api/Customer/9", 409, new { success = false, message = "", errors = new[] { "Customer has invoices" } });

        var got = await customer.Get(9);
        var gone = await customer.Delete!(9);
        // No GET /api/Customer route is registered in this test, and List is expected to fail with
        // no items.
        var list = await customer.List(null, 1, 20);

        Assert.Equal((false, "Customer not found"), (got.Success, got.Message));
        // A failed Get leaves Data as an undefined JsonElement rather than JSON null.
        Assert.Equal(JsonValueKind.Undefined, got.Data.ValueKind);
        Assert.Equal("Customer has invoices", J.Error(gone, "Could not delete."));
        Assert.False(list.Success);
        Assert.Empty(list.Items);
    }

    [Fact]
    public async Task Documents_number_convert_and_offer_the_next_step()
    {
        var (_, api) = await Device.SignedInAsync();
        var docs = Docs(api);
        // The invoice asks for its next number with prefix INV. Any other query gets a 500, and
        // NextNoAsync is then expected to return null.
        Api.On("GET /api/sales/next-doc-no", r => r.Query == "?prefix=INV" ? (200, Api.Ok("INV-0042")) : (500, ""));
        Api.On("POST /api/sales/orders/9/convert-to-invoice", 200, Api.Ok(new { customerId = 3, salesOrderId = 9 }));

        var invoice = docs.Find("SALES-INVOICE")!;
        Assert.Equal("INV-0042", await docs.NextNoAsync(invoice));
        Assert.Null(await docs.NextNoAsync(docs.Find("sales-order")!));
        // FromOrder posts convert-to-invoice for order 9 and returns the draft the server built.
        var draft = await invoice.FromOrder!(9);
        Assert.Equal(3, draft.Data.GetProperty("customerId").GetInt32());

        // An edit sends back the loaded record: its date-time date stays the same day.
        Api.On("PUT /api/sales/invoices/12", 200, Api.Ok(new { id = 12 }));
        var saved = await invoice.Update(12, new JsonObject { ["documentDate"] = "2025-04-01T00:00:00", ["customerId"] = 3, ["documentNo"] = "INV-0012" });
        Assert.True(saved.Success);
        // The loaded date-time 2025-04-01T00:00:00 goes back as 2025-04-01, so the saved day stays
        // the same.
        Assert.Contains("\"documentDate\":\"2025-04-01\"", Api.Calls.Last().Body);

        string[] Offered(DocDef d, object doc) => d.Actions.Where(a => a.Visible(El(doc))).Select(a => a.Label).ToArray();
        // A Draft invoice offers posting and Cancel. A Posted invoice with a balance of 10 offers
        // receipt of payment instead of posting.
        Assert.Equal(["Post to accounting", "Cancel"], Offered(invoice, new { postingStatus = "Draft" }));
        Assert.Equal(["Receive payment", "Cancel"], Offered(invoice, new { postingStatus = "Posted", balanceAmount = 10 }));
        var order = docs.Find("sales-order")!;
        // Of the actions a Confirmed order shows, exactly one navigates. Its link opens a new
        // sales invoice with the order id as fromOrder.
        var create = order.Actions.Single(a => a.Visible(El(new { id = 9, status = "Confirmed" })) && a.NavigateTo is not null);
        Assert.Equal("/doc/sales-invoice/new?fromOrder=9", create.NavigateTo!(El(new { id = 9 })));
        // Apart from that navigation, a Confirmed order offers only Cancel order, and a Cancelled
        // order offers nothing.
        Assert.Equal(["Cancel order"], Offered(order, new { status = "Confirmed" }).Where(l => l != create.Label));
        Assert.Empty(Offered(order, new { status = "Cancelled" }));
    }

    [Fact]
    public void Every_document_route_of_the_app_has_a_definition_on_its_side()
    {
        // This test reads only definitions, so it builds an ApiClient directly from plain objects
        // instead of signing in through Device.
        var docs = Docs(new ApiClient(new HttpClient(), new AuthService(new SessionStore(), new HttpClient()),
            Microsoft.Extensions.Logging.Abstractions.NullLogger<ApiClient>.Instance));
        string[] keys = ["sales-quotation", "sales-order", "sales-invoice", "sales-credit-note", "sales-debit-note",
            "vendor-quotation", "purchase-order", "purchase-invoice", "purchase-credit-note", "purchase-debit-note"];

        // IsSales must be true for exactly those of the ten document keys that start with sales.
        Assert.All(keys, k => Assert.Equal(k.StartsWith("sales"), docs.Find(k)!.IsSales));
        Assert.Equal(DocKind.Invoice, docs.Find("purchase-invoice")!.Kind);
        // Purchase-side documents name the party through vendorId, and delivery has no document
        // definition.
        Assert.Equal("vendorId", docs.Find("purchase-debit-note")!.PartyField);
        Assert.Null(docs.Find("delivery"));
    }
}
