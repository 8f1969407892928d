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
                ["vendorId"] = v?.DeepClone(), ["vendorName"] = (string?)(vendor?["tradeName"] ?? vendor?["legalName"]),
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
                ? Results.File(Pdf(src, q["paper"]), "application/pdf")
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
                return Ok(doc, "Updated.");
            case "PUT" or "POST":
                if (doc["actions"] is not JsonArray actions) doc["actions"] = actions = new JsonArray();
                actions.Add(new JsonObject { ["action"] = rest, ["atUtc"] = DateTime.UtcNow, ["request"] = body?.DeepClone() });
                doc["lastAction"] = rest;
                DocumentAction(doc, rest, body);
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
                inv["balanceAmount"] = Amount(inv["balanceAmount"]) - amount;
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
            d[side + "Name"] = (string?)(party["tradeName"] ?? party["legalName"]);
            d["partyName"] = (string?)(party["tradeName"] ?? party["legalName"]);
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
    d["documentStatus"] ??= "Draft";
    d["workflowStatus"] ??= "Draft";
    d["approvalStatus"] ??= "NotRequired";
    if (d["grandTotal"] is not null) { d["paidAmount"] ??= 0; d["balanceAmount"] ??= d["grandTotal"]!.DeepClone(); }
}

static decimal Amount(JsonNode? n) =>
    decimal.TryParse(n?.ToJsonString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0m;

void DocumentAction(JsonObject d, string action, JsonNode? body)
{
    switch (action)
    {
        case "post": d["postingStatus"] = "Posted"; break;
        case "confirm" or "cancel":
            d["documentStatus"] = action == "confirm" ? "Confirmed" : "Cancelled";
            d["workflowStatus"] = action == "confirm" ? "Confirmed" : "Cancelled";
            break;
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

// One A4 (or ?paper=letter) page listing the document's fields, in Helvetica.
static byte[] Pdf(JsonObject doc, string? paper)
{
    var (w, h) = paper == "letter" ? (612, 792) : (595, 842);
    var text = new StringBuilder($"BT /F1 10 Tf 40 {h - 50} Td 14 TL\n");
    foreach (var (name, value) in doc.Take(50))
    {
        var line = $"{name}: {(value is JsonValue ? value.ToString() : value?.ToJsonString())}";
        line = new string(line.Take(100).Select(c => c is < ' ' or > '~' ? '?' : c).ToArray());
        text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
    }
    text.Append("ET");
    string[] objects =
    [
        "<< /Type /Catalog /Pages 2 0 R >>",
        "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        $"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {w} {h}] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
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
