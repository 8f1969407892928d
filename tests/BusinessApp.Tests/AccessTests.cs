/*
 * Checks AccessService, which turns the navigation menu and billing entitlement responses from the
 * fake Api into per-feature states, plan locks and role data, and also checks its static path
 * lookups. Each load test registers the two GET routes on Api, builds the service over a signed-in
 * AuthService and calls LoadAsync before reading State, Can, CanCreate, PlanLocked and the plan
 * properties. The second test also relies on the service keeping the last loaded copy for the
 * company when both fetches fail, and on sign-out of its AuthService clearing the roles it holds.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace BusinessApp.Tests;

public class AccessServiceTests
{
    /// <summary>
    /// Menu fixture with four cases: an open node whose child route is /customers, a ReadOnly node,
    /// a Locked node that carries a module code, and a Locked node without one. Payments has no
    /// node at all, so it should come back Hidden.
    /// </summary>
    static object Nav => Api.Ok(new
    {
        menus = new object[]
        {
            new { routePath = "/sales/invoices", children = new object[] { new { route = "/customers" } } },
            new { routePath = "/purchases", accessState = "ReadOnly" },
            new { routePath = "/banking", accessState = "Locked", moduleCode = "ACC.BANK" },
            new { routePath = "/reports", accessState = "Locked" },
        },
    });

    /// <summary>
    /// Entitlements fixture in Enforce mode. POS takes whatever state the test passes in, and
    /// DOCUMENT_IMPORT stays Active. The first test expects PlanEndsUtc to equal the
    /// DOCUMENT_IMPORT date, 2030-01-03, rather than the POS date, 2030-01-10.
    /// </summary>
    static object Plan(string posState) => Api.Ok(new
    {
        enforcementMode = "Enforce",
        modules = new object[] { new { code = "POS", state = posState, validToUtc = "2030-01-10T00:00:00Z" } },
        features = new object[] { new { code = "DOCUMENT_IMPORT", state = "Active", validToUtc = "2030-01-03T00:00:00Z" } },
    });

    [Fact]
    public async Task Navigation_and_plan_set_each_feature_state()
    {
        var (auth, _) = await Device.SignedInAsync();
        Api.On("GET /api/navigation/me", 200, Nav);
        Api.On("GET /api/billing/entitlements/me", 200, Plan("Expired"));
        var access = new AccessService(auth);

        await access.LoadAsync();

        // The navigation request must carry applicationId=3 and externalTenantId=7, the app and
        // company ids used for the test sign-in.
        Assert.Contains(Api.Calls, c => c.Path == "/api/navigation/me" && c.Query == "?applicationId=3&externalTenantId=7");
        Assert.Equal(FeatureState.Open, access.State(Feature.Sales));
        // Customers has no menu node of its own and is reached only through the /customers child
        // of the sales node.
        Assert.Equal(FeatureState.Open, access.State(Feature.Customers));
        Assert.Equal(FeatureState.ReadOnly, access.State(Feature.Purchases));
        Assert.Equal(FeatureState.Locked, access.State(Feature.Banking));
        // A locked node without a code still counts as a reachable route.
        Assert.Equal(FeatureState.Open, access.State(Feature.Reports));
        Assert.Equal(FeatureState.Hidden, access.State(Feature.Payments));
        // ReadOnly still lets the feature be opened through Can, but CanCreate refuses new
        // records.
        Assert.True(access.Can(Feature.Purchases));
        Assert.False(access.CanCreate(Feature.Purchases));
        // An Expired module is plan-locked in Enforce mode, while an Active feature is not.
        Assert.True(access.PlanLocked(PlanFeature.Pos));
        Assert.False(access.PlanLocked(PlanFeature.DocumentImport));
        Assert.Equal(new DateTime(2030, 1, 3, 0, 0, 0, DateTimeKind.Utc), access.PlanEndsUtc);
        Assert.Equal("Administrator", access.RoleName);
    }

    [Fact]
    public async Task Plan_rules_grace_super_admin_and_the_cached_copy()
    {
        var (auth, _) = await Device.SignedInAsync();
        Api.On("GET /api/navigation/me", 200, Nav);
        Api.On("GET /api/billing/entitlements/me", 200, Plan("Grace"));
        var access = new AccessService(auth);
        await access.LoadAsync();
        // Grace state does not lock the POS module, but it does raise PlanInGrace.
        Assert.False(access.PlanLocked(PlanFeature.Pos));
        Assert.True(access.PlanInGrace);

        // Offline: both fetches fail, and the last copy for this company still applies.
        Api.Reset();
        await access.LoadAsync();
        // The ReadOnly state from the earlier successful load is still served after the failed
        // reload.
        Assert.Equal(FeatureState.ReadOnly, access.State(Feature.Purchases));
        Assert.True(access.PlanInGrace);

        // Nothing is restricted for a super admin's plan, and signing out forgets everything.
        (auth, _) = await Device.SignedInAsync(new { company_id = 7, app_id = 3, roles = new[] { "SUPER_ADMIN" } });
        Api.On("GET /api/billing/entitlements/me", 200, Plan("Expired"));
        access = new AccessService(auth);
        await access.LoadAsync();
        Assert.False(access.PlanLocked(PlanFeature.Pos));
        await auth.LogoutAsync();
        // LogoutAsync is called on the AuthService, not on AccessService, so the access service
        // has to react to its AuthService signing out and empty Roles.
        Assert.Empty(access.Roles);
    }

    [Fact]
    public void Paths_map_to_features_and_plan_codes()
    {
        // Document and master routes map by their key. A sales- document key gives sales, a
        // vendor- document key gives purchases, and fund-transfer gives banking. An unknown master
        // key such as ledgerx gives null.
        Assert.Equal("sales", AccessService.FeatureForPath("/doc/sales-invoice/new"));
        Assert.Equal("purchases", AccessService.FeatureForPath("/doc/vendor-quotation"));
        Assert.Equal("banking", AccessService.FeatureForPath("/m/fund-transfer/3"));
        Assert.Null(AccessService.FeatureForPath("/m/ledgerx"));
        Assert.Equal("reports-bi", AccessService.FeatureForPath("/reports/bi-sales"));
        // PlanForPath returns an entitlement code instead: a /pos sub-route gives POS, and
        // /payments, which has no plan gate here, gives null.
        Assert.Equal("POS", AccessService.PlanForPath("/pos/returns"));
        Assert.Null(AccessService.PlanForPath("/payments"));
    }
}
