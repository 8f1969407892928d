/*
 * Signs in through the Login page and picks a company on the Company page, using fake login,
 * company list and selection endpoints. The login token has no company claim, so the flow is
 * expected to go to /company first. Selecting company 8 returns a token scoped to that company,
 * and the session then holds its id and name.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;
using Bunit;

namespace BusinessApp.Tests.Components;

public class SignInPageTests : PageTest
{
    [Fact]
    public void Login_signs_in_then_the_company_picked_opens_the_dashboard()
    {
        string token = Api.Jwt(new { app_id = 3, role = new[] { "ACC_ADMIN" } });
        // The handler answers 401 unless the body carries both the typed user name and the
        // password, so a form that posts the wrong fields fails the sign-in.
        Api.On("POST /api/auth/login", r => r.Body.Contains("\"asha\"") && r.Body.Contains("\"pw\"")
            ? (200, Api.Ok(new { accessToken = token, refreshToken = "r1", user = new { fullName = "Asha" } }))
            : (401, Api.Ok(null)));
        Api.On("GET /api/app-onboarding/my-companies", 200, Api.Ok(new object[]
        {
            new { id = 7, companyCode = "A", companyName = "Asha Traders", isActive = true, setupStatus = "Completed" },
            new { id = 8, companyCode = "B", companyName = "Bala Stores", isActive = true, setupStatus = "Completed" },
        }));
        Api.On("POST /api/app-onboarding/select/8", 200, Api.Ok(new
        {
            accessToken = Api.Jwt(new { app_id = 3, company_id = 8, role = new[] { "ACC_ADMIN" } }), companyId = 8, companyName = "Bala Stores",
        }));

        var login = Render<Login>();
        login.Find("#u").Input("asha");
        login.Find("input[type=password]").Input("pw");
        login.Find("form").Submit();
        // With no company in the token, a successful login lands on /company instead of the
        // dashboard.
        login.WaitForAssertion(() => Assert.EndsWith("/company", Nav.Uri), Wait);

        var company = Render<Company>();
        company.WaitForAssertion(() => Assert.Contains("Asha Traders", company.Markup), Wait);
        // Clicking the second company's card posts select/8 and is expected to land on /home.
        company.FindAll(".company-card").Single(c => c.TextContent.Contains("Bala Stores")).Click();
        company.WaitForAssertion(() => Assert.EndsWith("/home", Nav.Uri), Wait);
        Assert.Equal((8, "Bala Stores"), (Auth.Session!.CompanyId, Auth.Session.CompanyName));
    }
}
