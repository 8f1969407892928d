// Stand-in for the outside servers of the BusinessApp (003): its accounting HTTP API, its sign-in
// server and billing. Not the real services: one plain ASP.NET Core program that keeps everything
// in memory and lets the app's code run. Start: dotnet run --project stubs/AccountingApi
// It listens on "Urls" in appsettings.json (http://127.0.0.1:5080), overridable with --urls.
// - Sign-in: POST api/auth/login, api/auth/refresh, api/auth/logout, api/passwords/forgot and
//   api/passwords/reset, against "Users" in appsettings.json. Tokens are JWT-shaped (HS256 with
//   "TokenKey") and carry exp, app_id, user_code, full_name, email, role and, once a company is
//   chosen, company_id. A reset token is written to the log, as no mail is sent.
// - api/app-onboarding/my-companies lists the companies created by POST api/Organization/companies;
//   POST api/app-onboarding/select/{id} answers a company-scoped token.
// - api/setup-wizard/* keeps the first-run wizard state on the company; api/Organization/companies/
//   {id}/setup-status and /provision report it.
// - api/navigation/me answers the "Navigation" menu of appsettings.json.
// - api/billing/entitlements/me answers unpaid: enforcementMode "Enforce", modules POS and
//   DOCUMENT_IMPORT not Active.
// - api/banking/bank-accounts/{id}/unreconciled-transactions lists that account's stored bank
//   transactions not yet reconciled; POST api/banking/bank-transactions/{id}/reconcile marks one
//   and records a reconciliation entry, .../unreconcile clears the mark.
// - api/quick-order: parties from the customers (or vendors), products from the product master; an
//   order placed there is filed as a sales (or purchase) order.
// - api/Credit/policy answers the credit rule last saved there, changeable by an administrator.
// - downloads/{name} serves the files of the downloads folder: latest.json is the update manifest
//   (this build's version, so no update is offered).
// - api/Dashboard/cycles counts what waits at each order-to-cash and procure-to-pay step.
// - POST api/DocumentImport/analyze answers an empty draft of the type asked for (no reader here).
// - api/Pos/*: the counters of "PosCounters", sessions, catalogue, bills, returns and shift summaries
//   (see "POS counter" below); held bills are in the generic store, stamped when held.
// - Test-only paths, which the app never calls: POST /test/billing/paid makes the entitlements
//   paid (both modules Active), POST /test/billing/unpaid makes them unpaid again;
//   GET /test/passwords/reset-token?user=NAME gives the last reset token made for that user.
// - Everything else is one generic JSON store in the ApiResult envelope {success, message, data,
//   errors}, kept per company (api/Organization/* is shared) and keyed by the lower-cased path:
//   POST on a collection creates with a new id, GET lists it (search/q, page or pageNumber,
//   pageSize or take, other query names filter equal fields), GET/PUT/DELETE {id} read, update and
//   remove, a plural segment after {id} (lines, addresses...) is a child collection, any other
//   POST {id}/{action} records the action on the document, GET {id}/{view} reads the document,
//   .../pdf answers a small PDF made from the document, .../next-doc-no a next number. A list is a
//   page (data.data with currentPage, pageSize, totalCount, totalPages, hasPrevious, hasNext),
//   or a plain array where the app reads one (PlainList below) and no paging is asked.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;

var app = WebApplication.CreateBuilder(args).Build();
var cfg = app.Configuration;
var key = Encoding.UTF8.GetBytes(cfg["TokenKey"]!);
var appId = cfg.GetValue<long>("AppId");
var tokenMinutes = cfg.GetValue("AccessTokenMinutes", 60);
var users = cfg.GetSection("Users").Get<List<User>>()!;
var nodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var gate = new object();
var store = new Dictionary<string, List<JsonObject>>();   // "company:path" -> documents
var singles = new Dictionary<string, JsonNode?>();        // "company:path" -> document PUT there
var counters = new Dictionary<string, int>();
var refreshTokens = new Dictionary<string, string>();     // refresh token -> username
var resetTokens = new Dictionary<string, string>();       // reset token -> username
var lastReset = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
var lastId = 0;
var paid = false;
const string Companies = "0:api/organization/companies";
// GETs that the app reads as a plain array (ApiResult<List<T>>) when no paging is asked; other lists are pages.
var plainList = new Regex(@"/(lines(/all)?|allocations|references|dispatches|items|journal-maps|attribute-values|images"
    + @"|unreconciled-transactions|domains|financial-years|periods|states|districts|stock-locations|variants|rates"
    + @"|lookup(/[^/]+)?|fields|batches|rules|counters|tax-options|recent|held|tax-types|tax-treatments"
    + @"|product-document-types|currencies|countries|sales-targets|budget|packs|agents|field-orders|approvals|trace"
    + @"|lots|parts"
    + @"|variant-stock|by-product/\d+)$|^api/products/\d+/documents$");
// Creates whose callers read back a bool or the new id instead of the document.
string[] boolReplies = ["api/trade/schemes", "api/trade/party-rates", "api/trade/invoice-agent", "api/trade/cross-refs", "api/credit/reminders"];
string[] idReplies = ["api/intelligence/budget", "api/intelligence/sales-targets"];
string[] reserved = ["page", "pageNumber", "pageSize", "take", "search", "q"];

IResult Reply(int status, bool success, string message, object? data) =>
    Results.Text(JsonSerializer.Serialize(new { success, message, data, errors = success ? Array.Empty<string>() : new[] { message } }, json),
                 "application/json", statusCode: status);
IResult Ok(object? data, string message = "Success") => Reply(200, true, message, data);
IResult Fail(int status, string message) => Reply(status, false, message, null);

async Task<JsonNode?> Body(HttpRequest req)
{
    try { return await JsonNode.ParseAsync(req.Body, nodeOptions); }
    catch { return null; }
}

string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
string Sign(string head) => B64(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(head)));
User? Find(string name) => users.FirstOrDefault(u => u.Username.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase)
                                                  || u.Email.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase));
bool Admin(User u) => u.Roles.Any(r => r is "ACC_ADMIN" or "SUPER_ADMIN");

(string Token, DateTime Expires) Token(User u, int? companyId)
{
    var exp = DateTimeOffset.UtcNow.AddMinutes(tokenMinutes);
    var claims = new JsonObject
    {
        ["sub"] = u.Username, ["user_code"] = u.Username, ["full_name"] = u.FullName, ["email"] = u.Email,
        ["role"] = new JsonArray(u.Roles.Select(r => (JsonNode?)r).ToArray()), ["app_id"] = appId,
        ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["exp"] = exp.ToUnixTimeSeconds(),
    };
    if (companyId is int c) claims["company_id"] = c;
    var head = B64("""{"alg":"HS256","typ":"JWT"}"""u8.ToArray()) + "." + B64(Encoding.UTF8.GetBytes(claims.ToJsonString()));
    return (head + "." + Sign(head), exp.UtcDateTime);
}

// The signed-in user and company of a request, or null without a valid, unexpired token.
(User User, int Company)? Caller(HttpRequest req)
{
    var parts = req.Headers.Authorization.ToString().Replace("Bearer ", "").Split('.');
    if (parts.Length != 3 || !CryptographicOperations.FixedTimeEquals(
            Encoding.ASCII.GetBytes(Sign(parts[0] + "." + parts[1])), Encoding.ASCII.GetBytes(parts[2])))
        return null;
    var b64 = parts[1].Replace('-', '+').Replace('_', '/');
    var claims = JsonNode.Parse(Convert.FromBase64String(b64 + new string('=', (4 - b64.Length % 4) % 4)))!;
    var user = users.FirstOrDefault(u => u.Username == (string?)claims["user_code"]);
    if (user is null || (long)claims["exp"]! <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
    return (user, (int?)claims["company_id"] ?? 0);
}

object Session(User u)
{
    var refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    refreshTokens[refresh] = u.Username;
    var (token, expires) = Token(u, null);
    return new
    {
        accessToken = token, refreshToken = refresh, expiresAtUtc = expires,
        user = new { username = u.Username, fullName = u.FullName, email = u.Email, roles = u.Roles },
        application = new { id = appId },
    };
}

// appsettings sections answered as they are written.
JsonNode? Section(IConfigurationSection s)
{
    var kids = s.GetChildren().ToList();
    if (kids.Count == 0) return s.Value;
    if (kids.All(k => int.TryParse(k.Key, out _)))
        return new JsonArray(kids.OrderBy(k => int.Parse(k.Key)).Select(Section).ToArray());
    var o = new JsonObject();
    foreach (var k in kids) o[k.Key] = Section(k);
    return o;
}

List<JsonObject> Docs(string k) => store.TryGetValue(k, out var l) ? l : store[k] = [];
bool Flag(JsonObject o, string name) => o[name] is JsonValue v && v.GetValueKind() == JsonValueKind.True;

JsonObject SetupStatus(JsonObject co) => new()
{
    ["companyId"] = (int)co["id"]!, ["isProvisioned"] = Flag(co, "isCoreProvisioned"),
    ["isReadyForTransactions"] = Flag(co, "isCoreProvisioned"), ["lastEvaluatedOnUtc"] = DateTime.UtcNow,
    ["steps"] = new JsonArray(), ["missingSteps"] = Flag(co, "isCoreProvisioned") ? new JsonArray() : new JsonArray("CoreAccounting"),
};

JsonObject WizardState(JsonObject co)
{
    var status = (string?)co["setupStatus"];
    var state = new JsonObject { ["companyId"] = (int)co["id"]! };
    foreach (var f in new[] { "companyName", "entityType", "industryCode", "msmeCategory", "udyamNumber", "setupMethod" })
        state[f] = co[f]?.DeepClone();
    state["setupStatus"] = status;
    state["isProfileComplete"] = Flag(co, "isProfileComplete");
    state["isCoreProvisioned"] = Flag(co, "isCoreProvisioned");
    state["isCompleted"] = status is "Completed" or "Skipped";
    state["isSkipped"] = status == "Skipped";
    state["isTemplateApplied"] = false;
    state["templatesAvailable"] = false;
    state["provisioning"] = SetupStatus(co);
    return state;
}

// ---- sign-in ----
app.MapPost("api/auth/login", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate)
    {
        var u = Find((string?)b?["username"] ?? "");
        return u is null || u.Password != (string?)b?["password"]
            ? Fail(401, "Invalid username or password.")
            : Ok(Session(u));
    }
});

app.MapPost("api/auth/refresh", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate)
        return refreshTokens.Remove((string?)b?["refreshToken"] ?? "", out var name)
            ? Ok(Session(Find(name)!))
            : Fail(401, "Your session has ended. Please sign in again.");
});

app.MapPost("api/auth/logout", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate) refreshTokens.Remove((string?)b?["refreshToken"] ?? "");
    return Ok(null, "Signed out.");
});

app.MapPost("api/passwords/forgot", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate)
        if (Find((string?)b?["usernameOrEmail"] ?? "") is { } u)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            resetTokens[token] = u.Username;
            lastReset[u.Username] = token;
            app.Logger.LogInformation("Password reset token for {User}: {Token}", u.Username, token);
        }
    return Ok(null, "If an account exists, a reset link has been sent.");
});

app.MapPost("api/passwords/reset", async (HttpRequest req) =>
{
    var b = await Body(req);
    var password = (string?)b?["newPassword"];
    lock (gate)
    {
        if (!resetTokens.TryGetValue((string?)b?["token"] ?? "", out var name))
            return Fail(400, "This reset link is invalid or has expired.");
        if (string.IsNullOrEmpty(password) || password != (string?)b?["confirmedPassword"])
            return Fail(400, "The new password and its confirmation do not match.");
        resetTokens.Remove((string)b!["token"]!);
        Find(name)!.Password = password;
        return Ok(null, "Your password has been reset.");
    }
});

app.MapGet("test/passwords/reset-token", (string user) =>
{
    lock (gate) return lastReset.TryGetValue(user, out var t) ? Ok(t) : Fail(404, "No reset token for that user.");
});

// ---- companies and onboarding ----
app.MapGet("api/app-onboarding/my-companies", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(Docs(Companies).Select(co =>
        {
            var o = co.DeepClone().AsObject();
            o["awaitingSetup"] = (string?)co["setupStatus"] != "Completed" && !Admin(who.User);
            return o;
        }).ToList());
});

app.MapPost("api/app-onboarding/select/{id:int}", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs(Companies).FirstOrDefault(c => (int)c["id"]! == id) is not { } co) return Fail(404, "Company not found.");
        var (token, expires) = Token(who.User, id);
        return Ok(new { accessToken = token, expiresAtUtc = expires, companyId = id, companyName = (string?)co["companyName"] });
    }
});

app.MapPost("api/organization/companies", async (HttpRequest req) =>
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (!Admin(who.User)) return Fail(403, "Only an administrator can add a company.");
    lock (gate)
    {
        b["id"] = ++lastId;
        b["isActive"] = true;
        b["setupStatus"] = "Pending";
        b["createdOn"] = DateTime.UtcNow;
        Docs(Companies).Add(b);
        return Ok(b, "Company created.");
    }
});

app.MapMethods("api/organization/companies/{id:int}/{step:regex(^(setup-status|provision)$)}", ["GET", "POST"],
    (HttpRequest req, int id, string step) =>
{
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs(Companies).FirstOrDefault(c => (int)c["id"]! == id) is not { } co) return Fail(404, "Company not found.");
        if (step == "provision") { co["isCoreProvisioned"] = true; CoreSetup(id); }
        return Ok(SetupStatus(co));
    }
});

app.MapMethods("api/setup-wizard/{step}", ["GET", "POST", "PUT"], async (HttpRequest req, string step) =>
{
    var b = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (step == "lookups") return Ok(Section(cfg.GetSection("SetupLookups")));
        if (Docs(Companies).FirstOrDefault(c => (int)c["id"]! == who.Company) is not { } co) return Fail(400, "Select a company first.");
        switch (req.Method + " " + step)
        {
            case "GET state": break;
            case "GET template-preview":
                return Ok(new { hasTemplates = false, notes = new[] { "No template package here; the core accounting setup is installed." } });
            case "PUT profile":
                foreach (var f in new[] { "entityType", "industryCode", "msmeCategory", "udyamNumber" }) co[f] = b?[f]?.DeepClone();
                co["isProfileComplete"] = true;
                break;
            case "POST method": co["setupMethod"] = b?["method"]?.DeepClone(); break;
            case "POST apply-core": co["isCoreProvisioned"] = true; CoreSetup(who.Company); break;
            case "POST complete":
                if (!Flag(co, "isCoreProvisioned")) return Fail(400, "Install the core accounting setup first.");
                co["setupStatus"] = "Completed";
                break;
            case "POST skip": co["setupStatus"] = "Skipped"; break;
            case "POST reopen": co["setupStatus"] = "InProgress"; break;
            default: return Fail(404, "Not found.");
        }
        if (req.Method != "GET" && (string?)co["setupStatus"] == "Pending") co["setupStatus"] = "InProgress";
        return Ok(WizardState(co));
    }
});

// ---- access and billing ----
app.MapGet("api/navigation/me", (HttpRequest req) => Caller(req) is null
    ? Fail(401, "Please sign in.")
    : Ok(new JsonObject { ["applicationId"] = appId, ["items"] = Section(cfg.GetSection("Navigation")) }));

app.MapGet("api/billing/entitlements/me", (HttpRequest req) =>
{
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    var state = paid ? "Active" : "NotPurchased";
    DateTime? until = paid ? DateTime.UtcNow.AddYears(1) : null;
    return Ok(new
    {
        applicationId = appId, planCode = paid ? "PAID" : "FREE", enforcementMode = "Enforce",
        modules = new[] { "POS", "DOCUMENT_IMPORT" }.Select(code => new { code, state, validToUtc = until }),
        features = Array.Empty<object>(),
    });
});

app.MapPost("test/billing/{state:regex(^(paid|unpaid)$)}", (string state) =>
{
    paid = state == "paid";
    return Ok(new { paid });
});

// ---- RFQ comparison: the RFQ with its vendors and products named, and each vendor's quotation ----
app.MapGet("api/rfq/{id:int}/comparison", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/rfq").FirstOrDefault(r => (int)r["id"]! == id) is not { } rfq) return Fail(404, "Not found.");
        JsonObject? Find(string path, JsonNode? key) => Docs($"{who.Company}:{path}").FirstOrDefault(x => (int)x["id"]! == (int?)key);
        var quotes = Docs($"{who.Company}:api/quotation").Where(q => (int?)q["rfqId"] == id).ToList();
        var vendors = new JsonArray((rfq["vendorIds"] as JsonArray ?? []).Select(v =>
        {
            var quote = quotes.LastOrDefault(q => (int?)q["vendorId"] == (int?)v);
            var vendor = Find("api/vendor", v);
            return (JsonNode)new JsonObject
            {
                ["vendorId"] = v?.DeepClone(), ["vendorName"] = PartyName(vendor),
                ["status"] = quote is null ? "Invited" : "Quoted", ["quotationId"] = quote?["id"]?.DeepClone(),
                ["quotationNo"] = quote?["documentNo"]?.DeepClone(), ["quotationTotal"] = quote?["grandTotal"]?.DeepClone() ?? 0,
            };
        }).ToArray());
        var view = rfq.DeepClone().AsObject();
        view["documentNo"] ??= $"RFQ-{id}";
        view["vendors"] = vendors.DeepClone();
        var lines = (view["lines"] as JsonArray ?? []).OfType<JsonObject>().ToList();
        foreach (var l in lines) l["productName"] = (string?)Find("api/commercialmasters/products", l["productId"])?["productName"];
        return Ok(new JsonObject
        {
            ["rfq"] = view, ["vendors"] = vendors,
            ["lines"] = new JsonArray(lines.Select(l => (JsonNode)new JsonObject
            {
                ["rfqLineId"] = l["id"]?.DeepClone(), ["productId"] = l["productId"]?.DeepClone(), ["productName"] = l["productName"]?.DeepClone(),
                ["quantity"] = l["quantity"]?.DeepClone(), ["targetRate"] = l["targetRate"]?.DeepClone(), ["offers"] = new JsonArray(),
            }).ToArray()),
        });
    }
});

// Cash and bank accounts in one list, as the server derives it from both masters (fund transfers
// pick from it), with any added directly.
app.MapGet("api/banking/cash-bank-accounts", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    JsonObject Row(JsonObject a, string name, string type, string link) => new()
    {
        ["id"] = a["id"]?.DeepClone(), ["accountName"] = a[name]?.DeepClone(), ["accountType"] = type,
        [link] = a["id"]?.DeepClone(), ["isActive"] = a["isActive"]?.DeepClone(),
    };
    lock (gate)
        return Listing(Docs($"{who.Company}:api/banking/bank-accounts").Select(a => Row(a, "bankName", "BANK", "bankAccountId"))
            .Concat(Docs($"{who.Company}:api/banking/cash-accounts").Select(a => Row(a, "cashAccountName", "CASH", "cashAccountId")))
            .Concat(Docs($"{who.Company}:api/banking/cash-bank-accounts")).ToList(), req.Query, true);
});

// Global search: the stored masters and documents whose fields hold the text, a few of each kind.
app.MapGet("api/search", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var term = $"{req.Query["q"]}".Trim();
    var per = int.TryParse(req.Query["perType"], out var n) ? n : 8;
    (string Type, string Path, string Route)[] kinds =
    [
        ("customer", "api/customer", "/m/customer"), ("vendor", "api/vendor", "/m/vendor"),
        ("product", "api/commercialmasters/products", "/m/product"),
        ("sales-invoice", "api/sales/invoices", "/doc/sales-invoice"), ("sales-order", "api/sales/orders", "/doc/sales-order"),
        ("purchase-invoice", "api/purchase/invoices", "/doc/purchase-invoice"),
        ("purchase-order", "api/purchase/orders", "/doc/purchase-order"), ("payment", "api/payments", "/payments"),
    ];
    string? Text(JsonObject d, params string[] names) =>
        names.Select(x => d[x] is JsonValue v ? v.ToString() : null).FirstOrDefault(x => !string.IsNullOrEmpty(x));
    lock (gate)
        return Ok(new
        {
            query = term,
            hits = term == "" ? [] : kinds.SelectMany(k => Docs($"{who.Company}:{k.Path}")
                .Where(d => d.Any(kv => kv.Value is JsonValue v && v.ToString().Contains(term, StringComparison.OrdinalIgnoreCase)))
                .Take(per).Select(d => new
                {
                    type = k.Type, id = (int)d["id"]!,
                    title = Text(d, "tradeName", "legalName", "productName", "documentNo") ?? $"#{d["id"]}",
                    subtitle = Text(d, "customerCode", "vendorCode", "productCode", "customerName", "vendorName", "partyName"),
                    route = $"{k.Route}/{d["id"]}",
                })).ToList(),
        });
});

// Company-setup imports of masters: each row becomes (or, by code or name, updates) a record of
// the master's list; DryRun previews without saving. Other kinds keep their rows as documents.
app.MapPost("api/company-setup/{entity:regex(^(account-groups|ledgers|customers|vendors|items|opening-balances|sales-bills|purchase-bills)$)}", async (HttpRequest req, string entity) =>
{
    var body = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    (string Path, string Name, string Code, Dictionary<string, string> Names) target = entity.ToLowerInvariant() switch
    {
        "customers" => ("api/customer", "legalName", "customerCode", new() { ["Code"] = "customerCode", ["PartyType"] = "customerType" }),
        "vendors" => ("api/vendor", "legalName", "vendorCode", new() { ["Code"] = "vendorCode", ["PartyType"] = "vendorType" }),
        "account-groups" => ("api/accounting/account-groups", "groupName", "groupCode", new() { ["Nature"] = "natureOfGroup", ["ParentGroup"] = "parentGroupName" }),
        "ledgers" => ("api/accounting/ledgers", "accountName", "accountCode", new() { ["LedgerName"] = "accountName", ["LedgerCode"] = "accountCode", ["Group"] = "accountGroupName", ["IsBank"] = "isBankAccount", ["IsCash"] = "isCashAccount" }),
        "items" => ("api/commercialmasters/products", "productName", "productCode", new() { ["Category"] = "categoryName", ["Uom"] = "uomName", ["Quantity"] = "openingStock", ["Rate"] = "openingRate" }),
        var other => ($"api/company-setup/{other}", "", "", new()),
    };
    string[] numbers = ["CreditLimit", "CreditDays", "SortOrder", "ReorderLevel", "SalesPrice", "CostPrice", "Mrp", "Quantity", "Rate", "Debit", "Credit", "Amount"];
    string[] flags = ["IsBank", "IsCash", "IsService", "StockTracked"];
    var dry = Flag(body, "dryRun");
    var skip = (string?)body["duplicateMode"] == "Skip";
    var preview = new JsonArray();
    int created = 0, updated = 0, skipped = 0, rows = 0;
    lock (gate)
    {
        var docs = Docs($"{who.Company}:{target.Path}");
        foreach (var row in body["rows"] as JsonArray ?? [])
        {
            rows++;
            var rec = new JsonObject();
            foreach (var (name, value) in row?["values"] as JsonObject ?? [])
            {
                var field = target.Names.GetValueOrDefault(name, char.ToLowerInvariant(name[0]) + name[1..]);
                var text = value?.ToString();
                rec[field] = text is null ? null
                    : numbers.Contains(name) && decimal.TryParse(text, out var d) ? d
                    : flags.Contains(name) ? text.Trim().ToLowerInvariant() is "yes" or "y" or "true" or "1"
                    : text;
            }
            var key = target.Code == "" ? null : (string?)rec[target.Code] ?? (string?)rec[target.Name];
            var found = key is null ? null : docs.FirstOrDefault(x => key.Equals((string?)x[target.Code], StringComparison.OrdinalIgnoreCase)
                || key.Equals((string?)x[target.Name], StringComparison.OrdinalIgnoreCase));
            var action = found is null ? "Create" : skip ? "Skip" : "Update";
            preview.Add(new JsonObject { ["row"] = row?["rowNumber"]?.DeepClone(), ["action"] = action, ["key"] = key ?? "" });
            if (action == "Skip") { skipped++; continue; }
            if (found is null) created++; else updated++;
            if (dry) continue;
            if (found is null)
            {
                rec["id"] = ++lastId;
                rec["isActive"] = true;
                docs.Add(rec);
            }
            else
                foreach (var (name, value) in rec) found[name] = value?.DeepClone();
        }
    }
    return Ok(new
    {
        success = true, dryRun = dry, totalRows = rows, created, updated, skipped, preview,
        summary = $"{created} new, {updated} updated, {skipped} skipped",
    });
});

// A product's variants: those saved (on product-variants) with its productId.
app.MapGet("api/commercialmasters/products/{pid:int}/variants", (HttpRequest req, int pid) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(Docs($"{who.Company}:api/commercialmasters/product-variants").Where(d => (int?)d["productId"] == pid).ToList());
});

// Tax codes: the GST codes a company's default tax masters hold, saved on the first read, then
// listed from the store like any other master.
app.MapGet("api/taxmasters/tax-codes", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var codes = Docs($"{who.Company}:api/taxmasters/tax-codes");
        if (codes.Count == 0)
            foreach (var rate in new[] { 0, 5, 12, 18, 28 })
                codes.Add(new JsonObject
                {
                    ["id"] = ++lastId, ["taxCode"] = $"GST{rate}", ["taxName"] = $"GST {rate}%", ["taxTypeName"] = "GST",
                    ["isReverseCharge"] = false, ["isActive"] = true,
                });
        return Listing(codes, req.Query, true);
    }
});

// Attribute values of a product or variant: a PUT sets one attribute's value (one row per
// attribute, the row's id being the attribute's, so the generic DELETE by attribute id finds it).
app.MapPut("api/{owner:regex(^(products|product-variants)$)}/{oid:int}/attribute-values", async (HttpRequest req, string owner, int oid) =>
{
    var rec = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var values = Docs($"{who.Company}:api/{owner}/{oid}/attribute-values");
        var attr = Docs($"{who.Company}:api/product-attributes").FirstOrDefault(a => (int?)a["id"] == (int?)rec["attributeId"]);
        rec["id"] = rec["attributeId"]?.DeepClone();
        rec["attributeName"] ??= attr?["attributeName"]?.DeepClone();
        rec["attributeCode"] ??= attr?["attributeCode"]?.DeepClone();
        values.RemoveAll(v => (int?)v["id"] == (int?)rec["id"]);
        values.Add(rec);
        return Ok(rec, "Saved.");
    }
});

// A product's one online-store detail row: read (none yet is no error) and upsert.
app.MapMethods("api/products/{pid:int}/store-detail", ["GET", "PUT"], async (HttpRequest req, int pid) =>
{
    var body = await Body(req) as JsonObject;
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var key = $"{who.Company}:api/products/{pid}/store-detail";
        if (req.Method == "PUT" && body is not null)
        {
            body["productId"] = pid;
            body["id"] = (singles.GetValueOrDefault(key) as JsonObject)?["id"]?.DeepClone() ?? ++lastId;
            singles[key] = body;
        }
        return Ok(singles.GetValueOrDefault(key));
    }
});

// Product document types: the server's own short list, saved on the first read.
app.MapGet("api/product-document-types", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var types = Docs($"{who.Company}:api/product-document-types");
        if (types.Count == 0)
            foreach (var (code, name) in new[] { ("DATASHEET", "Datasheet"), ("MANUAL", "User manual"), ("WARRANTY", "Warranty card"), ("CERT", "Certificate") })
                types.Add(new JsonObject { ["id"] = ++lastId, ["code"] = code, ["name"] = name, ["isActive"] = true });
        return Ok(types);
    }
});

// Company-setup counters: how many records each import area holds.
app.MapGet("api/company-setup/status", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    int N(string path) => Docs($"{who.Company}:{path}").Count;
    lock (gate)
        return Ok(new
        {
            companyId = who.Company, financialYearId = int.TryParse(req.Query["financialYearId"], out var fy) ? fy : (int?)null,
            accountGroups = N("api/accounting/account-groups"), ledgers = N("api/accounting/ledgers"),
            customers = N("api/customer"), vendors = N("api/vendor"), products = N("api/commercialmasters/products"),
            ledgerOpeningBalances = N("api/company-setup/opening-balances"),
            salesOpeningBills = N("api/company-setup/sales-bills"), purchaseOpeningBills = N("api/company-setup/purchase-bills"),
        });
});

// ---- bank reconciliation: a bank account's unreconciled transactions; reconcile marks one and records the entry ----
app.MapGet("api/banking/bank-accounts/{id:int}/unreconciled-transactions", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(Docs($"{who.Company}:api/banking/bank-transactions")
            .Where(t => $"{t["bankAccountId"]}" == $"{id}" && !Flag(t, "isReconciled")).ToList());
});

app.MapPost("api/banking/bank-transactions/{id:int}/{act:regex(^(reconcile|unreconcile)$)}", async (HttpRequest req, int id, string act) =>
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/banking/bank-transactions").FirstOrDefault(t => (int)t["id"]! == id) is not { } txn)
            return Fail(404, "Not found.");
        txn["isReconciled"] = act == "reconcile";
        if (act == "unreconcile") return Ok(null, "Done.");
        b["id"] = ++lastId;
        b["bankAccountId"] = txn["bankAccountId"]?.DeepClone();
        b["bankName"] = txn["bankName"]?.DeepClone();
        b["bankTransactionId"] = id;
        b["bookAmount"] = txn["amount"]?.DeepClone();
        b["reconciliationStatus"] = "Reconciled";
        b["isActive"] = true;
        Docs($"{who.Company}:api/banking/reconciliation-entries").Add(b);
        return Ok(b, "Reconciled.");
    }
});

// ---- quick order (the Trade UI's /quick-order): parties are the customers (or vendors), products the
// product master with its latest price row; an order is filed as a sales (or purchase) order ----
string QuickParties(string? purchase) => purchase is "true" or "True" ? "api/vendor" : "api/customer";
JsonObject QuickParty(JsonObject c) => new()
{
    ["id"] = (int)c["id"]!, ["name"] = (string?)c["legalName"] ?? (string?)c["tradeName"] ?? "",
    ["phone"] = c["phone"]?.DeepClone(), ["email"] = c["email"]?.DeepClone(),
};

app.MapGet("api/quick-order/{list:regex(^(parties|products)$)}", (HttpRequest req, string list) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var term = $"{req.Query["search"]}".Trim();
    bool Match(JsonObject o) => term == "" || o.Any(kv => kv.Value is JsonValue v && v.ToString().Contains(term, StringComparison.OrdinalIgnoreCase));
    lock (gate)
        return Ok(list == "parties"
            ? Docs($"{who.Company}:{QuickParties(req.Query["purchase"])}").Where(Match).Select(QuickParty).ToList()
            : Docs($"{who.Company}:api/commercialmasters/products").Where(Match).Select(p => new JsonObject
            {
                ["id"] = (int)p["id"]!, ["name"] = (string?)p["productName"] ?? "", ["code"] = p["productCode"]?.DeepClone(),
                ["rate"] = Docs($"{who.Company}:api/products/{p["id"]}/prices").LastOrDefault()?["sellingPrice"]?.DeepClone(),
                ["taxPercent"] = 0, ["stock"] = 0,
            }).ToList());
});

app.MapPost("api/quick-order", (HttpRequest req) => QuickPost(req, null));
app.MapPost("api/quick-order/parties", (HttpRequest req) => QuickPost(req, "parties"));
async Task<IResult> QuickPost(HttpRequest req, string? what)
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var purchase = Flag(b, "purchase");
    lock (gate)
    {
        if (what == "parties")
        {
            var party = new JsonObject { ["id"] = ++lastId, ["legalName"] = b["name"]?.DeepClone(), ["phone"] = b["phone"]?.DeepClone(), ["isActive"] = true };
            Docs($"{who.Company}:{QuickParties(purchase ? "true" : null)}").Add(party);
            return Ok(QuickParty(party), "Created.");
        }
        if (Docs($"{who.Company}:{QuickParties(purchase ? "true" : null)}").FirstOrDefault(c => (int)c["id"]! == (int?)b["partyId"]) is not { } c)
            return Fail(400, "Choose the party first.");
        var total = (b["lines"] as JsonArray ?? []).Sum(l => (decimal?)l?["quantity"] * (decimal?)l?["rate"] ?? 0);
        var key = $"{who.Company}:api/{(purchase ? "purchase" : "sales")}/orders";
        var order = new JsonObject
        {
            ["id"] = ++lastId, ["documentNo"] = $"{(purchase ? "PO" : "SO")}-{Docs(key).Count + 1:D4}", ["documentDate"] = DateTime.Today.ToString("yyyy-MM-dd"),
            [purchase ? "vendorId" : "customerId"] = (int)c["id"]!, [purchase ? "vendorName" : "customerName"] = QuickParty(c)["name"]!.DeepClone(),
            ["lines"] = b["lines"]?.DeepClone(), ["subTotal"] = total, ["totalTaxAmount"] = 0, ["grandTotal"] = total, ["companyId"] = who.Company,
            ["documentStatus"] = "Draft", ["workflowStatus"] = "Draft", ["approvalStatus"] = "Pending", ["isActive"] = true,
        };
        foreach (var line in order["lines"] as JsonArray ?? [])
            line!["productName"] = Docs($"{who.Company}:api/commercialmasters/products").FirstOrDefault(p => (int)p["id"]! == (int?)line["productId"])?["productName"]?.DeepClone();
        Docs(key).Add(order);
        return Ok(new JsonObject { ["id"] = lastId, ["documentNo"] = order["documentNo"]!.DeepClone(), ["grandTotal"] = total, ["tax"] = 0, ["party"] = QuickParty(c) }, "Order placed.");
    }
}

// ---- credit control: the company's credit rule as last saved (PUT api/Credit/policy), which an
// administrator may change ----
app.MapGet("api/credit/policy", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var policy = singles.GetValueOrDefault($"{who.Company}:api/credit/policy")?.DeepClone() as JsonObject ?? new JsonObject();
        policy["canManage"] = Admin(who.User);
        return Ok(policy);
    }
});

// ---- the update server: the files in downloads/ (latest.json is the manifest the app checks) ----
app.MapGet("downloads/{name}", (string name) =>
{
    var file = Path.Combine(app.Environment.ContentRootPath, "downloads", Path.GetFileName(name));
    return File.Exists(file) ? Results.File(file, name.EndsWith(".json") ? "application/json" : "application/octet-stream") : Results.NotFound();
});

// ---- POS counter ----
// The counters are "PosCounters" of appsettings.json; sessions and bills are kept per company. The
// catalogue is the product master (api/CommercialMasters/products with its latest active price row, the GST rate of its
// tax code); a bill is worked out from the catalogue with the model library's PosCart, as the app
// does it offline, and is filed as a sales invoice too. A bill sent again with the same
// ClientRequestId (the offline queue's retry) answers the bill already made.
var counterCfg = cfg.GetSection("PosCounters").Get<List<PosCounterDto>>() ?? [];
var sessions = new List<(int Company, PosSessionDto Session)>();
var bills = new List<(int Company, int SessionId, string? RequestId, PosBillResponse Bill)>();
var shiftEntries = new List<(int Company, int SessionId, string? RequestId, PosShiftEntryDto Entry)>();   // cash in / out, dues received

decimal TaxRate(int company, int? taxCodeId) => taxCodeId is { } t
    ? Docs($"{company}:api/taxmasters/tax-rates").LastOrDefault(r => (int?)r["taxCodeId"] == t)?["ratePercentage"]?.GetValue<decimal>() ?? 0
    : 0;

PosProductDto PosItem(int company, JsonObject p)
{
    var id = (int)p["id"]!;
    var price = Docs($"{company}:api/products/{id}/prices").LastOrDefault(r => r["isActive"] is null || Flag(r, "isActive"));
    return new PosProductDto
    {
        Id = id, Code = (string?)p["productCode"] is { Length: > 0 } c ? c : $"P{id}", Name = (string?)p["productName"] ?? "",
        Barcode = (string?)p["barcode"], Sku = (string?)p["sku"], CategoryId = (int?)p["categoryId"],
        Rate = price?["sellingPrice"]?.GetValue<decimal>(), Mrp = price?["mrp"]?.GetValue<decimal?>(),
        MinRate = price?["minSellingPrice"]?.GetValue<decimal?>(), MaxDiscountPct = p["maxDiscountPct"]?.GetValue<decimal?>(),
        TaxPercent = TaxRate(company, (int?)p["defaultTaxCodeId"]), StockTracked = Flag(p, "stockTracked"),
    };
}

List<PosProductDto> Catalogue(int company) =>
    Docs($"{company}:api/commercialmasters/products").Where(p => p["isActive"] is null || Flag(p, "isActive")).Select(p => PosItem(company, p)).ToList();

PosCustomerDto PosCustomer(JsonObject c) => new() { Id = (int)c["id"]!, Name = (string?)c["legalName"] ?? (string?)c["tradeName"] ?? "", Phone = (string?)c["phone"] };
var walkIn = new PosCustomerDto { Id = 0, Name = "Walk-in customer", IsWalkIn = true };

PosSessionSummaryDto Summary(int company, PosSessionDto s)
{
    var mine = bills.Where(b => b.Company == company && b.SessionId == s.Id).Select(b => b.Bill).ToList();
    var sold = mine.Where(b => b.Status != "Voided").ToList();
    var pays = sold.SelectMany(b => b.Payments).ToList();
    var cash = pays.Where(p => p.Mode == "Cash").Sum(p => p.Amount);
    var returned = mine.Sum(b => b.Status == "Voided" ? 0 : b.ReturnedAmount);
    var entries = shiftEntries.Where(e => e.Company == company && e.SessionId == s.Id).Select(e => e.Entry).ToList();
    decimal Total(string type, bool? inCash = null) => entries.Where(e => e.EntryType == type && (inCash is null || inCash == (e.Mode == "Cash"))).Sum(e => e.Amount);
    return new PosSessionSummaryDto
    {
        Session = s, BillCount = sold.Count, VoidCount = mine.Count - sold.Count, VoidAmount = mine.Where(b => b.Status == "Voided").Sum(b => b.GrandTotal),
        GrossSales = sold.Sum(b => b.SubTotal), DiscountTotal = sold.Sum(b => b.Discount), TaxableTotal = sold.Sum(b => b.Taxable),
        TaxTotal = sold.Sum(b => b.TotalTax), NetSales = sold.Sum(b => b.GrandTotal), FirstBillNo = mine.FirstOrDefault()?.BillNo,
        LastBillNo = mine.LastOrDefault()?.BillNo, OpeningCash = s.OpeningCash, CashSales = cash,
        ByMode = pays.GroupBy(p => p.Mode).Select(g => new PosPaymentModeTotal { Mode = g.Key, Count = g.Count(), Amount = g.Sum(p => p.Amount) }).ToList(),
        ReturnCount = mine.Count(b => b.ReturnedAmount > 0 && b.Status != "Voided"), ReturnAmount = returned, CashRefunds = returned,
        DueCash = Total("Due", true), DueOther = Total("Due", false), CashIn = Total("CashIn"), CashOut = Total("CashOut"),
        Entries = entries.Select(e => new PosShiftLine { EntryType = e.EntryType, Mode = e.Mode, Amount = e.Amount, Description = e.Description }).ToList(),
        ExpectedCash = s.OpeningCash + cash - returned + Total("Due", true) + Total("CashIn") - Total("CashOut"),
    };
}

app.MapGet("api/pos/counters", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(counterCfg.Select(c => c with { HasOpenSession = sessions.Any(s => s.Company == who.Company && s.Session.CounterId == c.Id && s.Session.ClosedOn is null) }));
});

PosSessionDto? OpenSession(int company, User u) =>
    sessions.LastOrDefault(s => s.Company == company && s.Session.CashierUserId == u.Username && s.Session.ClosedOn is null).Session;

app.MapGet("api/pos/session/current", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(OpenSession(who.Company, who.User));
});

app.MapPost("api/pos/session/open", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<OpenPosSessionRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (counterCfg.FirstOrDefault(c => c.Id == b?.CounterId) is not { } c) return Fail(400, "Choose a counter.");
        if (sessions.Any(s => s.Company == who.Company && s.Session.CounterId == c.Id && s.Session.ClosedOn is null))
            return Fail(400, $"{c.CounterName} already has an open session.");
        var session = new PosSessionDto
        {
            Id = ++lastId, CounterId = c.Id, CounterCode = c.CounterCode, CounterName = c.CounterName, PricesIncludeTax = c.PricesIncludeTax,
            AllowNegativeStock = c.AllowNegativeStock, CanChangeRate = c.AllowRateChange, AllowQuickAdd = c.AllowQuickAdd, BillType = c.BillType,
            UpiId = cfg["PosUpi:UpiId"], UpiName = cfg["PosUpi:UpiName"], CashierUserId = who.User.Username, CashierName = who.User.FullName,
            Status = "Open", OpenedOn = DateTime.Now, OpeningCash = b!.OpeningCash,
        };
        sessions.Add((who.Company, session));
        return Ok(session, "Session opened.");
    }
});

app.MapMethods("api/pos/session/{id:int}/{step:regex(^(summary|close)$)}", ["GET", "POST"], async (HttpRequest req, int id, string step) =>
{
    var b = (await Body(req))?.Deserialize<ClosePosSessionRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var i = sessions.FindIndex(s => s.Company == who.Company && s.Session.Id == id);
        if (i < 0) return Fail(404, "Session not found.");
        var sum = Summary(who.Company, sessions[i].Session);
        if (step == "summary") return Ok(sum);
        if (sessions[i].Session.ClosedOn is not null) return Fail(400, "This session is closed.");
        var closed = sessions[i].Session with
        {
            Status = "Closed", ClosedOn = DateTime.Now, ExpectedCash = sum.ExpectedCash, CountedCash = b?.CountedCash,
            CashDifference = b?.CountedCash - sum.ExpectedCash, Notes = b?.Notes,
        };
        sessions[i] = (who.Company, closed);
        return Ok(sum with { Session = closed }, "Session closed.");
    }
});

app.MapGet("api/pos/products/{view:regex(^(catalog|lookup|tiles|tax-options)$)}", (HttpRequest req, string view) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var q = req.Query;
    lock (gate)
    {
        var all = Catalogue(who.Company);
        switch (view)
        {
            case "catalog":
                var size = int.TryParse(q["pageSize"], out var ps) ? Math.Max(1, ps) : 500;
                var page = int.TryParse(q["page"], out var pg) ? Math.Max(1, pg) : 1;
                var pages = (all.Count + size - 1) / size;
                return Ok(new
                {
                    data = all.Skip((page - 1) * size).Take(size), currentPage = page, pageSize = size,
                    totalCount = all.Count, totalPages = pages, hasPrevious = page > 1, hasNext = page < pages,
                });
            case "lookup":
                var term = $"{q["q"]}".Trim();
                return Ok(all.Where(p => $"{p.Name} {p.Code} {p.Barcode} {p.Sku}".Contains(term, StringComparison.OrdinalIgnoreCase))
                    .Take(int.TryParse(q["take"], out var t) ? t : 20));
            case "tiles":
                return Ok(new PosTilesResponse { Products = all.Take(int.TryParse(q["take"], out var n) ? n : 40).ToList() });
            default:
                return Ok(Docs($"{who.Company}:api/taxmasters/tax-codes")
                    .Select(c => new PosLookupItem { Id = (int)c["id"]!, Name = (string?)c["taxName"] ?? (string?)c["taxCode"] ?? "" }));
        }
    }
});

app.MapPost("api/pos/products/quick", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<PosQuickItemRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (string.IsNullOrWhiteSpace(b?.Name) || b.Rate <= 0) return Fail(400, "Give the item a name and a price.");
    lock (gate)
    {
        var p = new JsonObject
        {
            ["id"] = ++lastId, ["productName"] = b.Name.Trim(), ["barcode"] = b.Barcode, ["defaultTaxCodeId"] = b.TaxCodeId,
            ["isActive"] = true, ["stockTracked"] = false,
        };
        Docs($"{who.Company}:api/commercialmasters/products").Add(p);
        Docs($"{who.Company}:api/products/{lastId}/prices").Add(new JsonObject
            { ["id"] = ++lastId, ["sellingPrice"] = b.Rate, ["mrp"] = b.Mrp, ["isActive"] = true });
        return Ok(PosItem(who.Company, p), "Item added.");
    }
});

app.MapMethods("api/pos/customers/{view:regex(^(walkin|lookup|quick)$)}", ["GET", "POST"], async (HttpRequest req, string view) =>
{
    var b = (await Body(req))?.Deserialize<PosQuickCustomerRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var list = Docs($"{who.Company}:api/customer");
        if (view == "walkin") return Ok(walkIn);
        if (view == "lookup")
            return Ok(list.Select(PosCustomer).Where(c => $"{c.Name} {c.Phone}".Contains($"{req.Query["q"]}".Trim(), StringComparison.OrdinalIgnoreCase)).Take(20));
        if (string.IsNullOrWhiteSpace(b?.Name)) return Fail(400, "Give the customer a name.");
        var c = new JsonObject { ["id"] = ++lastId, ["legalName"] = b.Name.Trim(), ["phone"] = b.Phone, ["isActive"] = true };
        list.Add(c);
        return Ok(PosCustomer(c), "Customer added.");
    }
});

app.MapPost("api/pos/bills", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<CreatePosBillRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (b is null || b.Lines.Count == 0) return Fail(400, "The bill has no lines.");
    lock (gate)
    {
        if (b.ClientRequestId is { } rid && bills.FirstOrDefault(x => x.Company == who.Company && x.RequestId == rid).Bill is { } again)
            return Ok(again, "Bill already saved.");
        if (sessions.FirstOrDefault(s => s.Company == who.Company && s.Session.Id == b.SessionId).Session is not { } s)
            return Fail(400, "No open session for this counter.");
        if (s.ClosedOn is not null && !b.FromOfflineQueue) return Fail(400, "This session is closed. Open a new one.");
        var items = Catalogue(who.Company).ToDictionary(p => p.Id);
        var cart = new PosCart { BillType = s.BillType, PricesIncludeTax = s.PricesIncludeTax, BillDiscAmt = b.BillDiscountAmount ?? 0, BillDiscPct = b.BillDiscountPercent ?? 0 };
        foreach (var l in b.Lines)
        {
            if (!items.TryGetValue(l.ProductId ?? 0, out var item)) return Fail(400, $"Product {l.ProductId} is not in the catalogue.");
            var line = cart.Add(item, l.Quantity);
            line.RateOverride = l.Rate;
            line.DiscAmt = l.DiscountAmount ?? 0;
            line.DiscPct = l.DiscountPercent ?? 0;
        }
        var customer = Docs($"{who.Company}:api/customer").FirstOrDefault(c => (int)c["id"]! == b.CustomerId);
        cart.Customer = customer is null ? walkIn : PosCustomer(customer);
        var no = $"{s.CounterCode}-{bills.Count(x => x.Company == who.Company) + 1:D4}";
        var company = Docs(Companies).FirstOrDefault(c => (int)c["id"]! == who.Company);
        var bill = cart.BuildProvisional(no, s.CounterCode, s.CashierName, (string?)company?["companyName"] ?? "", s.PricesIncludeTax, b.Payments);
        // The sales invoice is filed posted, with the bill's lines and totals; what is on credit stays its balance.
        var invoice = new JsonObject
        {
            ["id"] = ++lastId, ["documentNo"] = no, ["documentDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["customerId"] = b.CustomerId ?? 0,
            ["customerName"] = bill.CustomerName, ["partyName"] = bill.CustomerName, ["source"] = "POS", ["isIntraState"] = true,
            ["lines"] = new JsonArray(bill.Lines.Select(l => (JsonNode)new JsonObject
            {
                ["id"] = ++lastId, ["sortOrder"] = l.LineNo, ["productId"] = l.ProductId, ["productName"] = l.Name, ["quantity"] = l.Quantity,
                ["rate"] = l.Rate, ["grossAmount"] = l.Taxable + l.Discount, ["discountAmount"] = l.Discount, ["taxableAmount"] = l.Taxable,
                ["taxPercentage"] = l.TaxPercent, ["cgstAmount"] = Math.Round(l.Tax / 2, 2), ["sgstAmount"] = l.Tax - Math.Round(l.Tax / 2, 2),
                ["totalTaxAmount"] = l.Tax, ["netAmount"] = l.Net, ["isActive"] = true,
            }).ToArray()),
            ["subTotal"] = bill.SubTotal, ["discountAmount"] = bill.Discount, ["taxableAmount"] = bill.Taxable, ["totalCgst"] = bill.Cgst,
            ["totalSgst"] = bill.Sgst, ["totalIgst"] = bill.Igst, ["totalTaxAmount"] = bill.TotalTax, ["roundOff"] = bill.RoundOff,
            ["grandTotal"] = bill.GrandTotal, ["paidAmount"] = bill.PaidAmount, ["balanceAmount"] = bill.GrandTotal - bill.PaidAmount,
            ["postingStatus"] = "Posted", ["documentStatus"] = "Posted", ["workflowStatus"] = "Posted", ["approvalStatus"] = "NotRequired",
            ["status"] = "Posted", ["companyId"] = who.Company, ["isActive"] = true,
        };
        Settle(invoice);
        Docs($"{who.Company}:api/sales/invoices").Add(invoice);
        bill = bill with
        {
            PosBillId = ++lastId, SalesInvoiceId = (int)invoice["id"]!, Status = "Posted", CustomerId = b.CustomerId ?? 0,
            UpiId = s.UpiId, UpiName = s.UpiName, CompanyState = (string?)company?["state"],
        };
        bills.Add((who.Company, s.Id, b.ClientRequestId, bill));
        return Ok(bill, "Bill saved.");
    }
});

app.MapGet("api/pos/bills/{key}", (HttpRequest req, string key) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var mine = bills.Where(x => x.Company == who.Company).ToList();
        if (key == "recent")
            return Ok(mine.Where(x => !int.TryParse(req.Query["sessionId"], out var sid) || x.SessionId == sid).Reverse()
                .Take(int.TryParse(req.Query["take"], out var t) ? t : 20)
                .Select(x => new PosBillListItem { PosBillId = x.Bill.PosBillId, BillNo = x.Bill.BillNo, BillDate = x.Bill.BillDate,
                                                    CustomerName = x.Bill.CustomerName, GrandTotal = x.Bill.GrandTotal, Status = x.Bill.Status }));
        return mine.FirstOrDefault(x => $"{x.Bill.PosBillId}" == key).Bill is { } bill ? Ok(bill) : Fail(404, "Bill not found.");
    }
});

app.MapGet("api/pos/bills/by-no/{no}", (HttpRequest req, string no) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return bills.FirstOrDefault(x => x.Company == who.Company && x.Bill.BillNo.Equals(no.Trim(), StringComparison.OrdinalIgnoreCase)).Bill is { } bill
            ? Ok(bill) : Fail(404, $"No bill {no}.");
});

// A held bill is kept in the generic store (which lists, reads and deletes it) with when and by whom.
app.MapPost("api/pos/held", async (HttpRequest req) =>
{
    var held = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        held["id"] = ++lastId;
        held["createdOn"] = DateTime.UtcNow;
        held["createdBy"] = who.User.FullName;
        Docs($"{who.Company}:api/pos/held").Add(held);
        return Ok(held, "Bill held.");
    }
});

// A return takes back the given quantities of the bill's lines at their net price, refunded in the mode asked;
// a void takes back the whole bill and refunds each payment in its own mode.
app.MapPost("api/pos/bills/{id:int}/{step:regex(^(return|void)$)}", async (HttpRequest req, int id, string step) =>
{
    var body = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var i = bills.FindIndex(x => x.Company == who.Company && x.Bill.PosBillId == id);
        if (i < 0) return Fail(404, "Bill not found.");
        var bill = bills[i].Bill;
        if (bill.Status == "Voided") return Fail(400, "This bill is void.");
        var isVoid = step == "void";
        if (isVoid && bill.ReturnedAmount > 0) return Fail(400, "Part of this bill was returned; return the rest instead.");
        var r = isVoid ? null : body?.Deserialize<CreatePosReturnRequest>(json);
        var wanted = isVoid ? bill.Lines.ToDictionary(l => l.LineNo, l => l.Quantity) : r!.Lines.Where(l => l.Quantity > 0).ToDictionary(l => l.LineNo, l => l.Quantity);
        var back = new List<PosReceiptLine>();
        foreach (var (lineNo, qty) in wanted)
        {
            if (bill.Lines.FirstOrDefault(l => l.LineNo == lineNo) is not { } l) return Fail(400, $"The bill has no line {lineNo}.");
            if (qty > l.Quantity - l.ReturnedQuantity) return Fail(400, $"Only {l.Quantity - l.ReturnedQuantity:0.###} of {l.Name} can be returned.");
            var part = qty / l.Quantity;
            back.Add(l with { Quantity = qty, Discount = Math.Round(l.Discount * part, 2), Taxable = Math.Round(l.Taxable * part, 2), Tax = Math.Round(l.Tax * part, 2), Net = Math.Round(l.Net * part, 2) });
        }
        if (back.Count == 0) return Fail(400, "Choose what comes back.");
        var amount = isVoid ? bill.GrandTotal : back.Sum(l => l.Net);
        var lines = bill.Lines.Select(l => l with { ReturnedQuantity = l.ReturnedQuantity + (wanted.TryGetValue(l.LineNo, out var q) ? q : 0) }).ToList();
        bill = bill with
        {
            Lines = lines, ReturnedAmount = bill.ReturnedAmount + (isVoid ? 0 : amount), VoidReason = isVoid ? (string?)body?["reason"] : bill.VoidReason,
            Status = isVoid ? "Voided" : lines.All(l => l.ReturnedQuantity >= l.Quantity) ? "Returned" : "PartReturned",
        };
        bills[i] = bills[i] with { Bill = bill };
        if (isVoid && Docs($"{who.Company}:api/sales/invoices").FirstOrDefault(x => (int)x["id"]! == bill.SalesInvoiceId) is { } voided)
            DocumentAction(voided, "cancel", null, who.Company);
        var refund = isVoid ? bill.PaidAmount : Math.Min(amount, bill.PaidAmount);
        return Ok(new PosReturnResponse
        {
            ReturnId = ++lastId, ReturnNo = isVoid ? $"{bill.BillNo}-V" : $"{bill.BillNo}-R{lastId}", PosBillId = id, BillNo = bill.BillNo,
            BillStatus = bill.Status, IsVoid = isVoid, Reason = (string?)body?["reason"], ReturnDate = DateTime.Now, CompanyName = bill.CompanyName ?? "",
            CounterCode = bill.CounterCode ?? "", CashierName = bill.CashierName, CustomerName = bill.CustomerName ?? "", Lines = back,
            Taxable = back.Sum(l => l.Taxable), Tax = back.Sum(l => l.Tax), Amount = amount, RefundAmount = refund,
            Refunds = isVoid
                ? bill.Payments.Where(p => p.Mode != "Credit").Select(p => new PosReturnRefundDto { Mode = p.Mode, Amount = p.Amount }).ToList()
                : [new PosReturnRefundDto { Mode = r!.RefundMode, Amount = refund }],
        }, isVoid ? "Bill voided." : "Return saved.");
    }
});

// ---- POS cash in / out and customer dues: the heads are the company's ledgers under income and expense
// groups; each entry (a ClientRequestId sent again answers the one made) is kept on the cashier's open
// session, which the shift summary counts. A customer's dues are its posted sales invoices with a balance;
// money received against them settles the oldest first ----
List<PosLookupItem> Heads(int company, string nature)
{
    var groups = Docs($"{company}:api/accounting/account-groups");
    string? Nature(int? id)   // a group without a nature of its own takes its parent's
    {
        for (var depth = 0; depth < 10; depth++)
        {
            if (groups.FirstOrDefault(g => (int)g["id"]! == id) is not { } group) return null;
            if ((string?)group["natureOfGroup"] is { Length: > 0 } n) return n;
            id = (int?)group["parentGroupId"];
        }
        return null;
    }
    return Docs($"{company}:api/accounting/ledgers")
        .Where(l => Nature((int?)l["accountGroupId"])?.StartsWith(nature, StringComparison.OrdinalIgnoreCase) == true)
        .Select(l => new PosLookupItem { Id = (int)l["id"]!, Name = (string?)l["accountName"] ?? "" }).ToList();
}

List<JsonObject> Dues(int company, int customerId) => Docs($"{company}:api/sales/invoices")
    .Where(i => (int?)i["customerId"] == customerId && (string?)i["postingStatus"] == "Posted" && (string?)i["documentStatus"] != "Cancelled"
                && Amount(i["balanceAmount"]) > 0)
    .OrderBy(i => (string?)i["documentDate"]).ThenBy(i => (int)i["id"]!).ToList();

PosShiftEntryDto? EntryAgain(int company, string? requestId) =>
    string.IsNullOrEmpty(requestId) ? null : shiftEntries.FirstOrDefault(e => e.Company == company && e.RequestId == requestId).Entry;

PosShiftEntryDto Keep(int company, PosSessionDto s, string? requestId, PosShiftEntryDto entry)
{
    var co = Docs(Companies).FirstOrDefault(c => (int)c["id"]! == company);
    entry = entry with
    {
        Id = ++lastId, CreatedOn = DateTime.Now, CompanyName = (string?)co?["companyName"], CompanyPhone = (string?)co?["phone"], CounterCode = s.CounterCode,
    };
    shiftEntries.Add((company, s.Id, requestId, entry));
    return entry;
}

app.MapGet("api/pos/cash/options", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(new PosCashOptions
        {
            ExpenseHeads = Heads(who.Company, "Expense"), IncomeHeads = Heads(who.Company, "Income"),
            HasBank = Docs($"{who.Company}:api/banking/bank-accounts").Count > 0 || Docs($"{who.Company}:api/accounting/ledgers").Any(l => Flag(l, "isBankAccount")),
        });
});

app.MapPost("api/pos/cash", async (HttpRequest req) =>
{
    var r = (await Body(req))?.Deserialize<PosCashRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (r is null || r.Amount <= 0) return Fail(400, "Type the amount.");
    lock (gate)
    {
        if (EntryAgain(who.Company, r.ClientRequestId) is { } again) return Ok(again, "Already saved.");
        if (OpenSession(who.Company, who.User) is not { } s) return Fail(400, "Open a session first.");
        var bank = r.Kind == "Bank";
        var head = Docs($"{who.Company}:api/accounting/ledgers").FirstOrDefault(l => (int)l["id"]! == r.HeadId);
        if (!bank && head is null) return Fail(400, r.Direction == "In" ? "Choose what it was received for." : "Choose what it was spent on.");
        var what = bank ? (r.Direction == "In" ? "Brought from bank" : "Deposited in bank") : (string?)head!["accountName"];
        return Ok(Keep(who.Company, s, r.ClientRequestId, new PosShiftEntryDto
        {
            EntryType = r.Direction == "In" ? "CashIn" : "CashOut", Kind = "Direct", Mode = bank ? "Bank" : "Cash", Amount = r.Amount,
            Description = string.IsNullOrWhiteSpace(r.Note) ? what : $"{what}: {r.Note.Trim()}",
        }), "Saved.");
    }
});

app.MapGet("api/pos/customers/{id:int}/dues", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/customer").FirstOrDefault(c => (int)c["id"]! == id) is not { } c) return Fail(404, "Customer not found.");
        var dues = Dues(who.Company, id);
        return Ok(new PosCustomerDuesDto
        {
            CustomerId = id, Name = PosCustomer(c).Name, Phone = (string?)c["phone"], Outstanding = dues.Sum(i => Amount(i["balanceAmount"])),
            CreditLimit = c["creditLimit"] is null ? null : Amount(c["creditLimit"]),
            Bills = dues.Select(i => new PosDueBill
            {
                SalesInvoiceId = (int)i["id"]!, DocumentNo = (string?)i["documentNo"] ?? "", Balance = Amount(i["balanceAmount"]),
                DocumentDate = DateTime.TryParse((string?)i["documentDate"], out var d) ? DateOnly.FromDateTime(d) : default,
            }).ToList(),
        });
    }
});

app.MapPost("api/pos/dues", async (HttpRequest req) =>
{
    var r = (await Body(req))?.Deserialize<PosDueRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (r is null || r.Amount <= 0) return Fail(400, "Type the amount received.");
    lock (gate)
    {
        if (EntryAgain(who.Company, r.ClientRequestId) is { } again) return Ok(again, "Already saved.");
        if (OpenSession(who.Company, who.User) is not { } s) return Fail(400, "Open a session first.");
        if (Docs($"{who.Company}:api/customer").FirstOrDefault(c => (int)c["id"]! == r.CustomerId) is not { } c) return Fail(404, "Customer not found.");
        var left = r.Amount;
        foreach (var inv in Dues(who.Company, r.CustomerId))
        {
            var pay = Math.Min(left, Amount(inv["balanceAmount"]));
            inv["paidAmount"] = Amount(inv["paidAmount"]) + pay;
            Settle(inv);
            if ((left -= pay) <= 0) break;
        }
        var name = PosCustomer(c).Name;
        return Ok(Keep(who.Company, s, r.ClientRequestId, new PosShiftEntryDto
        {
            EntryType = "Due", Kind = "S2", Mode = r.Mode, Amount = r.Amount, CustomerName = name, CustomerPhone = (string?)c["phone"],
            Description = $"Received from {name}" + (string.IsNullOrWhiteSpace(r.ReferenceNo) ? "" : $" ({r.ReferenceNo.Trim()})"),
            BalanceAfter = Dues(who.Company, r.CustomerId).Sum(i => Amount(i["balanceAmount"])),
        }), "Payment received.");
    }
});

// ---- document import: no document reader stands in here, so the draft comes back empty, of the
// type asked for, for the user to fill in ----
app.MapPost("api/DocumentImport/analyze", async (HttpRequest req) =>
{
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    var form = await req.ReadFormAsync();
    return Ok(new GalvoTro.Accounting.Model.DTOs.DocumentImport.ImportDraft { DocumentType = $"{form["documentType"]}", ProviderUsed = "none" });
});

// ---- the work cycles (Work Center, dashboard "waiting", hub badges): what waits at each step, counted
// from the stored documents, with the route of its list; steps the stand-in keeps nothing for are left out ----
app.MapGet("api/Dashboard/cycles", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    bool Open(JsonObject d) => (string?)d["documentStatus"] != "Cancelled";
    bool Posted(JsonObject d) => (string?)d["postingStatus"] == "Posted";
    CycleStep Step(string key, string title, string hint, string path, string route, Func<JsonObject, bool> waits, bool amount = false)
    {
        var docs = Docs($"{who.Company}:{path}").Where(d => Open(d) && waits(d)).ToList();
        return new CycleStep { Key = key, Title = title, Hint = hint, Route = route, Count = docs.Count, Amount = amount ? docs.Sum(d => Amount(d["balanceAmount"])) : null };
    }
    lock (gate)
        return Ok(new CyclesResponse
        {
            Cycles =
            [
                new Cycle { Key = "order-to-cash", Title = "Order to cash", Steps =
                [
                    Step("order", "Orders to deliver and bill", "Confirmed sales orders", "api/sales/orders", "/sales/orders", d => (string?)d["documentStatus"] == "Confirmed"),
                    Step("invoice", "Invoices to post", "Sales invoices not yet posted", "api/sales/invoices", "/sales/invoices", d => !Posted(d)),
                    Step("collect", "Money to collect", "Posted invoices with a balance", "api/sales/invoices", "/customer-receipts", d => Posted(d) && Amount(d["balanceAmount"]) > 0, true),
                ] },
                new Cycle { Key = "procure-to-pay", Title = "Procure to pay", Steps =
                [
                    Step("po", "Goods to receive", "Confirmed purchase orders", "api/purchase/orders", "/purchases/orders", d => (string?)d["documentStatus"] == "Confirmed"),
                    Step("bill", "Bills to post", "Purchase bills not yet posted", "api/purchase/invoices", "/purchases/invoices", d => !Posted(d)),
                    Step("pay", "Bills to pay", "Posted bills with a balance", "api/purchase/invoices", "/vendor-payments", d => Posted(d) && Amount(d["balanceAmount"]) > 0, true),
                ] },
            ],
        });
});

// ---- the generic store ----
app.Map("{**path}", async (HttpRequest req, string? path) =>
{
    var body = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var p = (path ?? "").Trim('/').ToLowerInvariant();
    var q = req.Query;
    var scope = p.StartsWith("api/organization/") ? 0 : who.Company;
    lock (gate)
    {
        if (p.EndsWith("/next-doc-no") || p.EndsWith("/next-no"))
        {
            var prefix = $"{q["prefix"]}{q["type"]}";
            var n = counters[$"{scope}:{p}:{prefix}"] = counters.GetValueOrDefault($"{scope}:{p}:{prefix}") + 1;
            return Ok($"{prefix}-{n:D4}");
        }

        var seg = p.Split('/');
        var k = Array.FindLastIndex(seg, s => int.TryParse(s, out _));
        var rest = k < 0 ? "" : string.Join('/', seg[(k + 1)..]);
        var doc = k < 0 ? null : Docs($"{scope}:{string.Join('/', seg[..k])}").FirstOrDefault(d => (int)d["id"]! == int.Parse(seg[k]));
        if (seg[^1] == "pdf")
            return (rest == "pdf" ? doc : body as JsonObject) is { } src
                ? Results.File(Pdf(src, q["paper"], k < 0 ? null : string.Join(' ', seg[1..k]),
                    (string?)Docs(Companies).FirstOrDefault(c => (int)c["id"]! == scope)?["companyName"]), "application/pdf")
                : Fail(404, "Not found.");

        var paging = reserved.Take(4).Any(q.ContainsKey);
        var list = k < 0 ? p
            : rest == "lines/all" || !rest.Contains('/') && rest.EndsWith('s') && !rest.EndsWith("us") ? p.Replace("/lines/all", "/lines")
            : req.Method == "GET" && !paging && plainList.IsMatch(p) ? p : null;
        if (list is not null)
        {
            var key = $"{scope}:{list}";
            switch (req.Method)
            {
                case "GET" when singles.TryGetValue(key, out var single): return Ok(single);
                // A child list not kept on its own is the array of that name on the document.
                case "GET" when Docs(key).Count == 0 && (doc?[list[(list.LastIndexOf('/') + 1)..]]) is JsonArray own:
                    return Listing(own.OfType<JsonObject>().ToList(), q, paging || !plainList.IsMatch(p));
                case "GET": return Listing(Docs(key), q, paging || !plainList.IsMatch(p));
                case "PUT": singles[key] = body?.DeepClone(); return Ok(body);
                case "POST":
                    var created = body as JsonObject ?? new JsonObject();
                    created["id"] = ++lastId;
                    created["isActive"] ??= true; // the server's default for a new record
                    NewDocument(created, scope, key);
                    Docs(key).Add(created);
                    return boolReplies.Contains(list) ? Ok(true) : idReplies.Contains(list) ? Ok(lastId) : Ok(created, "Created.");
                default: return Fail(405, "Not allowed here.");
            }
        }

        if (doc is null) return Fail(404, "Not found.");
        switch (req.Method)
        {
            case "GET": return Ok(doc);
            case "DELETE" when rest == "":
                Docs($"{scope}:{string.Join('/', seg[..k])}").Remove(doc);
                return Ok(true, "Deleted.");
            case "PUT" or "POST" when rest == "":
                foreach (var (name, value) in body as JsonObject ?? new JsonObject())
                    if (name != "id") doc[name] = value?.DeepClone();
                Settle(doc);
                return Ok(doc, "Updated.");
            case "PUT" or "POST":
                if (doc["actions"] is not JsonArray actions) doc["actions"] = actions = new JsonArray();
                actions.Add(new JsonObject { ["action"] = rest, ["atUtc"] = DateTime.UtcNow, ["request"] = body?.DeepClone() });
                doc["lastAction"] = rest;
                DocumentAction(doc, rest, body, scope);
                return Ok(doc, "Done.");
            default: return Fail(405, "Not allowed here.");
        }
    }
});

// The core accounting setup of a company: its system voucher types, installed once.
void CoreSetup(int company)
{
    var types = Docs($"{company}:api/vouchers/types");
    if (types.Count > 0) return;
    foreach (var name in new[] { "Journal", "Contra", "Receipt", "Payment", "Sales", "Purchase" })
        types.Add(new JsonObject
        {
            ["id"] = ++lastId, ["typeCode"] = name.ToUpperInvariant()[..3], ["typeName"] = name, ["voucherClass"] = name,
            ["isAutoNumbering"] = true, ["isSystemType"] = true, ["isActive"] = true,
        });
}

// Documents (orders, invoices, notes, quotations): what the server fills in on create and on a
// workflow action (post, confirm, cancel, status, mark-converted), so the app reads the party's
// name, the statuses and the balance.
void NewDocument(JsonObject d, int company, string key)
{
    // A voucher gets its number, its type's name and its ledgers' names.
    if ((int?)d["voucherTypeId"] is int typeId)
    {
        var type = Docs($"{company}:api/vouchers/types").FirstOrDefault(t => (int)t["id"]! == typeId);
        d["voucherTypeName"] = (string?)type?["typeName"];
        d["voucherNo"] ??= $"{(string?)type?["typeCode"] ?? "V"}-{d["id"]}";
        foreach (var line in (d["lines"] as JsonArray ?? []).OfType<JsonObject>())
            line["ledgerAccountName"] = (string?)Docs($"{company}:api/accounting/ledgers")
                .FirstOrDefault(l => (int)l["id"]! == (int?)line["ledgerAccountId"])?["accountName"];
    }
    if (d["documentNo"] is null) return;
    // A payment settles the invoices it is allocated to, and lists its allocations.
    if (d["invoiceAllocations"] is JsonArray allocations)
    {
        var allocated = 0m;
        foreach (var a in allocations.OfType<JsonObject>())
        {
            var amount = Amount(a["amount"]);
            allocated += amount;
            var side = (string?)a["invoiceType"] == "PurchaseInvoice" ? "purchase" : "sales";
            if (Docs($"{company}:api/{side}/invoices").FirstOrDefault(x => (int)x["id"]! == (int?)a["invoiceId"]) is { } inv)
            {
                inv["paidAmount"] = Amount(inv["paidAmount"]) + amount;
                Settle(inv);
            }
            Docs($"{key}/{d["id"]}/allocations").Add(new JsonObject
            {
                ["id"] = ++lastId, ["allocationType"] = "Invoice", ["allocationAmount"] = amount,
                ["targetDocumentType"] = a["invoiceType"]?.DeepClone(), ["targetDocumentId"] = a["invoiceId"]?.DeepClone(), ["isActive"] = true,
            });
        }
        d["allocatedAmount"] = allocated;
        d["unallocatedAmount"] = Amount(d["amount"]) - allocated;
    }
    d["companyId"] ??= company;
    foreach (var side in new[] { "customer", "vendor" })
        if ((int?)d[side + "Id"] is int id && Docs($"{company}:api/{side}").FirstOrDefault(x => (int)x["id"]! == id) is { } party)
        {
            d[side + "Name"] = PartyName(party);
            d["partyName"] = PartyName(party);
        }
    // A goods receipt raised from a purchase order takes in the order's lines, all accepted.
    if (d["receiptStatus"] is not null && d["lines"] is null && (int?)d["purchaseOrderId"] is int orderId
        && Docs($"{company}:api/purchase/orders").FirstOrDefault(o => (int)o["id"]! == orderId)?["lines"] is JsonArray ordered)
        d["lines"] = new JsonArray(ordered.OfType<JsonObject>().Select(l => (JsonNode)new JsonObject
        {
            ["id"] = ++lastId, ["productId"] = l["productId"]?.DeepClone(),
            ["productName"] = (string?)Docs($"{company}:api/commercialmasters/products").FirstOrDefault(x => (int)x["id"]! == (int?)l["productId"])?["productName"] ?? (string?)l["description"],
            ["receivedQuantity"] = l["quantity"]?.DeepClone(), ["acceptedQuantity"] = l["quantity"]?.DeepClone(), ["rejectedQuantity"] = 0,
        }).ToArray());
    if ((string?)d["quotationType"] == "Purchase") d["status"] ??= "Received";   // a vendor's quotation comes in received
    if (d["quotationType"] is { } kind) d["type"] ??= kind.DeepClone();   // a quotation list asks ?type=Sales|Purchase
    // An invoice raised from an order leaves the order invoiced, no longer waiting to be billed.
    if (key.EndsWith("/invoices") && Docs(key[..^"/invoices".Length] + "/orders")
            .FirstOrDefault(o => (int)o["id"]! == ((int?)d["salesOrderId"] ?? (int?)d["purchaseOrderId"])) is { } order)
    {
        order["documentStatus"] = "Invoiced";
        order["workflowStatus"] = "Invoiced";
    }
    d["documentStatus"] ??= "Draft";
    d["workflowStatus"] ??= "Draft";
    d["approvalStatus"] ??= "NotRequired";
    if (d["grandTotal"] is not null) { d["paidAmount"] ??= 0; d["balanceAmount"] ??= d["grandTotal"]!.DeepClone(); }
}

// What is left to pay on a document (grand total less paid) and, once it is posted, how far it is settled.
static void Settle(JsonObject d)
{
    if (d["balanceAmount"] is null) return;
    var paid = Amount(d["paidAmount"]);
    var balance = Amount(d["grandTotal"]) - paid;
    d["balanceAmount"] = balance;
    if ((string?)d["postingStatus"] == "Posted")
        d["settlementStatus"] = balance <= 0 ? "Paid" : paid > 0 ? "PartiallyPaid" : "Unpaid";
}

// Same state when the document's lines carry CGST/SGST rather than IGST; with no tax on them, when the
// company's and the party's GSTINs (where both have one) start with the same state code.
bool IntraState(int company, JsonObject d)
{
    var lines = (d["lines"] as JsonArray ?? []).OfType<JsonObject>().ToList();
    if (lines.Any(l => Amount(l["igstAmount"]) > 0)) return false;
    if (lines.Any(l => Amount(l["cgstAmount"]) > 0)) return true;
    string? State(JsonObject? o) => (string?)o?["gstin"] is { Length: >= 2 } g ? g[..2] : null;
    var party = d["customerId"] is not null ? ("api/customer", d["customerId"]) : ("api/vendor", d["vendorId"]);
    var ours = State(Docs(Companies).FirstOrDefault(c => (int)c["id"]! == company));
    var theirs = State(Docs($"{company}:{party.Item1}").FirstOrDefault(x => (int)x["id"]! == (int?)party.Item2));
    return ours is null || theirs is null || ours == theirs;
}

// A party is named by its trade name, else its legal name.
static string? PartyName(JsonObject? party) => (string?)(party?["tradeName"] ?? party?["legalName"]);

static decimal Amount(JsonNode? n) =>
    decimal.TryParse(n?.ToJsonString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0m;

void DocumentAction(JsonObject d, string action, JsonNode? body, int company)
{
    switch (action)
    {
        case "post":
            d["postingStatus"] = "Posted";
            d["documentStatus"] = "Posted";
            d["workflowStatus"] = "Posted";
            Settle(d);
            break;
        case "confirm" or "cancel":
            d["documentStatus"] = action == "confirm" ? "Confirmed" : "Cancelled";
            d["workflowStatus"] = action == "confirm" ? "Confirmed" : "Cancelled";
            if (action == "cancel") d.Remove("settlementStatus");
            break;
        // The invoice drafted from an order keeps the order's supply type.
        case "convert-to-invoice": d["isIntraState"] ??= IntraState(company, d); break;
        case "status": d["status"] = body?["status"]?.DeepClone(); break;
        case "mark-converted": d["status"] = "Converted"; break;
    }
}

// A list, filtered by search/q and by any other query name the documents carry; a page (newest
// first) or the plain array in stored order.
IResult Listing(List<JsonObject> docs, IQueryCollection q, bool paged)
{
    IEnumerable<JsonObject> items = docs;
    var term = $"{q["search"]}{q["q"]}".Trim();
    if (term != "")
        items = items.Where(d => d.Any(kv => kv.Value is JsonValue v && v.ToString().Contains(term, StringComparison.OrdinalIgnoreCase)));
    foreach (var (name, value) in q)
        if (!reserved.Contains(name, StringComparer.OrdinalIgnoreCase) && value.ToString() != "")
            items = items.Where(d => d[name] is not JsonValue v || v.ToString().Equals(value.ToString(), StringComparison.OrdinalIgnoreCase));
    var all = items.ToList();
    if (!paged) return Ok(all);
    all.Reverse();
    var page = Math.Max(1, int.TryParse((string?)q["page"] ?? (string?)q["pageNumber"], out var pg) ? pg : 1);
    var size = Math.Max(1, int.TryParse((string?)q["pageSize"] ?? (string?)q["take"], out var ps) ? ps : 20);
    var pages = (all.Count + size - 1) / size;
    return Ok(new
    {
        data = all.Skip((page - 1) * size).Take(size), currentPage = page, pageSize = size,
        totalCount = all.Count, totalPages = pages, hasPrevious = page > 1, hasNext = page < pages,
    });
}

// One A4 (or ?paper=letter) page in Helvetica: a document's company, kind (from its path) and number, date and
// party, a table of its lines and its totals. Anything else (no lines, no grand total) lists its fields.
static byte[] Pdf(JsonObject doc, string? paper, string? path, string? company)
{
    var (w, h) = paper == "letter" ? (612, 792) : (595, 842);
    var (text, rules, y, r) = (new StringBuilder("BT\n"), new StringBuilder("0.5 w\n"), h - 50, w - 40);
    string Clean(string s) => new string(s.Take(100).Select(c => c is < ' ' or > '~' ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    // Helvetica's widths (per 1000), near enough to right-align figures.
    double Width(string s, int size) => s.Sum(c => char.IsDigit(c) ? 556 : c is '.' or ',' or ' ' ? 278 : c == '-' ? 333 : 600) * size / 1000.0;
    void Put(double x, string s, int size = 10, bool bold = false, bool right = false) =>
        text.Append(FormattableString.Invariant($"/{(bold ? "F2" : "F1")} {size} Tf 1 0 0 1 {(right ? x - Width(s, size) : x):0.##} {y} Tm ({Clean(s)}) Tj\n"));
    void Rule() => rules.Append($"40 {y + 10} m {r} {y + 10} l S\n");
    string Text(JsonObject o, params string[] names) =>
        names.Select(n => o[n] is JsonValue v ? v.ToString() : null).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";
    string Money(JsonNode? n) => Amount(n).ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture);
    var lines = (doc["lines"] ?? doc["lineItems"]) as JsonArray;
    if (lines is null && doc["grandTotal"] is null)
        foreach (var (name, value) in doc.Take(50))
        {
            Put(40, $"{name}: {(value is JsonValue ? value.ToString() : value?.ToJsonString())}");
            y -= 14;
        }
    else
    {
        var words = (path ?? "document").Replace('-', ' ');
        if (words.EndsWith('s')) words = words[..^1];
        var kind = doc["quotationType"] is JsonValue side ? $"{side} {words}" : char.ToUpperInvariant(words[0]) + words[1..];
        if (company is { Length: > 0 }) { Put(40, company, 14, true); y -= 22; }
        Put(40, $"{kind} {Text(doc, "documentNo", "voucherNo", "paymentNo")}", 12, true);
        Put(r, "Date: " + new string(Text(doc, "documentDate", "voucherDate", "paymentDate").Take(10).ToArray()), right: true);
        y -= 16;
        Put(40, $"{(doc["vendorId"] is null ? "Customer" : "Vendor")}: {Text(doc, "customerName", "vendorName", "partyName")}");
        y -= 28;
        (string Head, int Right, Func<JsonObject, string> Cell)[] columns =
        [
            ("Qty", r - 285, l => Amount(l["quantity"]).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)),
            ("Rate", r - 230, l => Money(l["rate"])), ("Discount", r - 180, l => Money(l["discountAmount"])),
            ("Taxable", r - 125, l => Money(l["taxableAmount"])),
            ("GST %", r - 90, l => Amount(l["taxPercentage"]).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)),
            ("Tax", r - 45, l => Money(l["totalTaxAmount"])), ("Amount", r, l => Money(l["netAmount"])),
        ];
        Put(40, "#", 9, true);
        Put(56, "Item", 9, true);
        foreach (var c in columns) Put(c.Right, c.Head, 9, true, true);
        Rule();
        y -= 16;
        var rows = (lines ?? []).OfType<JsonObject>().ToList();
        foreach (var (l, i) in rows.Select((l, i) => (l, i)))
        {
            if (y < 230) { Put(56, $"... and {rows.Count - i} more lines", 9); y -= 14; break; }
            Put(40, $"{i + 1}", 9);
            Put(56, new string(Text(l, "productName", "description", "name").Take(34).ToArray()), 9);
            foreach (var c in columns) Put(c.Right, c.Cell(l), 9, right: true);
            y -= 14;
        }
        Rule();
        y -= 10;
        foreach (var (label, field, always) in new[]
        {
            ("Sub total", "subTotal", true), ("Discount", "discountAmount", false), ("Taxable", "taxableAmount", true),
            ("CGST", "totalCgst", false), ("SGST", "totalSgst", false), ("IGST", "totalIgst", false), ("Total tax", "totalTaxAmount", true),
            ("Round off", "roundOff", false), ("Grand total", "grandTotal", true), ("Paid", "paidAmount", false), ("Balance", "balanceAmount", false),
        })
        {
            if (doc[field] is null || !always && Amount(doc[field]) == 0 && field != "balanceAmount") continue;
            Put(r - 170, label, 10, field == "grandTotal");
            Put(r, Money(doc[field]), 10, field == "grandTotal", true);
            y -= 14;
        }
        if (Text(doc, "notes") is { Length: > 0 } notes) { y -= 10; Put(40, "Notes: " + notes, 9); }
    }
    text.Append("ET\n").Append(rules);
    string[] objects =
    [
        "<< /Type /Catalog /Pages 2 0 R >>",
        "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        $"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {w} {h}] /Resources << /Font << /F1 4 0 R /F2 6 0 R >> >> /Contents 5 0 R >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold >>",
    ];
    var pdf = new StringBuilder("%PDF-1.4\n");
    var offsets = new List<int>();
    for (var i = 0; i < objects.Length; i++)
    {
        offsets.Add(pdf.Length);
        pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
    }
    var xref = pdf.Length;
    pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
    foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
    pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
    return Encoding.ASCII.GetBytes(pdf.ToString());
}

app.Run();

sealed class User
{
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string FullName { get; set; } = "";
    public string Email { get; set; } = "";
    public string[] Roles { get; set; } = [];
}
