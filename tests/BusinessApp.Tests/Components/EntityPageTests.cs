/*
 * Walks the customer master through the generic EntityList, EntityForm and EntityDetail pages,
 * each rendered with the key customer, against fake Customer endpoints. The list shows the fetched
 * row, and its floating button goes to the new form. The form posts, then navigates to the created
 * record's id, and the detail page loads that same id.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Entities;
using Bunit;

namespace BusinessApp.Tests.Components;

public class EntityPageTests : PageTest
{
    [Fact]
    public async Task Customer_list_new_form_and_detail_run_on_the_customer_api()
    {
        await SignInAsync();
        Api.On("GET /api/Customer", 200, Api.Paged([new { id = 40, customerCode = "C1", legalName = "Asha Traders", phone = "98450" }]));
        // The POST handler returns 400 with the raw request body in its message unless both
        // legalName and customerCode carry the typed values. That way, a wrong field mapping shows
        // up in the failure.
        Api.On("POST /api/Customer", r => r.Body.Contains("\"legalName\":\"Bala Stores\"") && r.Body.Contains("\"customerCode\":\"C2\"")
            ? (200, Api.Ok(new { id = 41, customerCode = "C2", legalName = "Bala Stores" }))
            : (400, new { success = false, message = "Bad body: " + r.Body }));
        Api.On("GET /api/Customer/41", 200, Api.Ok(new { id = 41, customerCode = "C2", legalName = "Bala Stores", status = "Active" }));

        var list = Render<EntityList>(p => p.Add(x => x.Key, "customer"));
        list.WaitForAssertion(() => Assert.Contains("Asha Traders", list.Find(".list-item").TextContent), Wait);
        list.WaitForAssertion(() => list.Find(".fab").Click(), Wait);
        Assert.EndsWith("/m/customer/new", Nav.Uri);

        var form = Render<EntityForm>(p => p.Add(x => x.Key, "customer"));
        var inputs = form.WaitForElements("input.input", Wait);
        // The first two text inputs of the customer form are expected to be code and then legal
        // name.
        inputs[0].Change("C2");
        form.FindAll("input.input")[1].Change("Bala Stores");
        Click(form, "Create");
        // Create is expected to navigate to the id the POST returned, 41.
        form.WaitForAssertion(() => Assert.EndsWith("/m/customer/41", Nav.Uri), Wait);

        var detail = Render<EntityDetail>(p => p.Add(x => x.Key, "customer").Add(x => x.Id, 41));
        detail.WaitForAssertion(() => Assert.Contains("Bala Stores", detail.Markup), Wait);
    }
}
