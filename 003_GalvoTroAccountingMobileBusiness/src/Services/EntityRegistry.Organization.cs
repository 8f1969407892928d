/*
 * Builds the metadata for the "company" entity and registers it in the registry. The company's
 * list, get and update calls always go to the signed-in company's id in the auth service, and the
 * entity cannot be created or deleted. Three child sections hang off it: store domains, branches
 * and financial years. Each section pairs field definitions and display lambdas with methods of
 * the organization service. Small static helpers mask account numbers, convert typed API results
 * to JsonElement lists and join subtitle parts.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The metadata backbone. Every manageable entity the app exposes is described
/// here — its labels, fields, validation and API hooks — so the generic UI can
/// render and drive it.
/// </summary>
public sealed partial class EntityRegistry
{
    /// <summary>
    /// Holds entity definitions keyed by EntityDef.Key; Add writes to it and the generic UI looks
    /// entities up by that key.
    /// </summary>
    private readonly Dictionary<string, EntityDef> _defs;

    /// <summary>
    /// Uses indexer assignment, so registering a second definition with an existing key replaces
    /// the first instead of throwing.
    /// </summary>
    private void Add(EntityDef d) => _defs[d.Key] = d;

    /// <summary>
    /// Null or empty input gives "". Values longer than four characters keep only their last four
    /// after a bullet prefix, so "1234567890" becomes "•••• 7890". Values of four characters or
    /// fewer are returned unchanged.
    /// </summary>
    private static string Mask(string? acc)
        => string.IsNullOrEmpty(acc) ? "" : (acc.Length > 4 ? "•••• " + acc[^4..] : acc);

    /// <summary>
    /// The lambdas below capture org and auth. auth.CompanyId is therefore read each time a
    /// delegate runs, not once at registration, so they follow whichever company is signed in.
    /// </summary>
    private void RegisterOrganization(IOrganizationHttpService org, AuthService auth)
    {
        // Get and Update ignore the entity id the UI passes in and always target auth.CompanyId.
        // Get passes 0 as the second argument. A single company record is edited this way, which
        // fits CanCreate and CanDelete being false and Create being null.
        var me = new EntityDef
        {
            Key = "company", Title = "Company", Plural = "Companies", Icon = "building", Color = "c1",
            CanCreate = false, CanDelete = false,
            ItemTitle = e => J.Str(e, "companyName", "—"),
            ItemSub = e => Join(J.Str(e, "companyCode"), J.Str(e, "gstin")),
            DetailFields = new() {
                "companyCode","companyName","legalName","tradeName","gstin","pan","tan","cin","registrationNo",
                "email","phone","website","addressLine1","addressLine2","city","stateName","countryName","pinCode",
                "currencyName","remarks"
            },
            Fields = new()
            {
                new FieldDef("companyName","Company name", FieldType.Text, true, section:"Business"),
                new FieldDef("legalName","Legal name", FieldType.Text),
                new FieldDef("tradeName","Trade name", FieldType.Text),
                new FieldDef("gstin","GSTIN", FieldType.Text, section:"Tax & registration", hint:"15-character GST number"),
                new FieldDef("pan","PAN", FieldType.Text),
                new FieldDef("tan","TAN", FieldType.Text),
                new FieldDef("cin","CIN", FieldType.Text),
                new FieldDef("registrationNo","Registration no.", FieldType.Text),
                new FieldDef("email","Email", FieldType.Email, section:"Contact"),
                new FieldDef("phone","Phone", FieldType.Phone),
                new FieldDef("website","Website", FieldType.Text),
                new FieldDef("addressLine1","Address line 1", FieldType.Text, section:"Address"),
                new FieldDef("addressLine2","Address line 2", FieldType.Text),
                new FieldDef("city","City", FieldType.Text),
                new FieldDef("stateId","State", FieldType.Lookup, lookup: LookupKind.State, display:"stateName"),
                new FieldDef("pinCode","PIN code", FieldType.Text),
                new FieldDef("currencyId","Base currency", FieldType.Lookup, lookup: LookupKind.Currency, display:"currencyName"),
                new FieldDef("remarks","Remarks", FieldType.Multiline, section:"Notes"),
            },
            List = async (search, page, size) =>
            {
                // Search, page and size are forwarded unchanged to the service, scoped to the
                // current company.
                var p = await org.GetListAsync(auth.CompanyId, search, page, size);
                // Converts the typed items to JsonElements for the generic UI. TotalCount is
                // carried across so paging still works.
                return new PageData<JsonElement> { Items = J.ToEls(p.Items), TotalCount = p.TotalCount };
            },
            Get = _ => org.GetOneAsync(auth.CompanyId, 0),
            Create = null,
            Update = (_, body) => org.UpdateAsync(auth.CompanyId, body),
        };
        // Each SubDef delegate takes the parent company id, and where needed a child id. The
        // sections support different operations. Domains have no GetOne or Update. Years have no
        // Delete. Branches and years route Create to the same Save method as Update, passing 0 as
        // the child id.
        me.Sections = new()
        {
            new SubDef
            {
                // ItemTrail is "Primary" only for the primary domain and null otherwise. The three
                // item actions call service methods directly. Enable and Disable share
                // ToggleDomainAsync with a fixed true or false flag.
                Key = "domains", Title = "Store domains", Icon = "globe",
                Fields = new()
                {
                    new FieldDef("domainName","Domain", FieldType.Text, true, section:"Domain",
                        hint:"e.g. shop.yourcompany.com — no https:// or path"),
                    new FieldDef("isPrimary","Primary domain", FieldType.Toggle),
                },
                ItemTitle = e => J.Str(e, "domainName", "—"),
                ItemSub = e => J.Bool(e, "isActive") ? "Active" : "Disabled",
                ItemTrail = e => J.Bool(e, "isPrimary") ? "Primary" : null,
                List = org.GetDomainsAsync,
                Create = org.AddDomainAsync,
                Delete = org.DeleteDomainAsync,
                ItemActions = new()
                {
                    new SubAction("Make primary", "check-circle", org.SetPrimaryDomainAsync, "ok"),
                    new SubAction("Enable", "check", (id, eid) => org.ToggleDomainAsync(id, eid, true), ""),
                    new SubAction("Disable", "x-circle", (id, eid) => org.ToggleDomainAsync(id, eid, false), ""),
                },
            },
            new SubDef
            {
                Key = "branches", Title = "Branches", Icon = "building",
                Fields = new()
                {
                    new FieldDef("branchCode","Branch code", FieldType.Text, true, section:"Branch",
                        lockOnEdit: true),
                    new FieldDef("branchName","Branch name", FieldType.Text, true),
                    new FieldDef("branchType","Type", FieldType.Text, placeholder:"e.g. Head office, Warehouse, Showroom"),
                    new FieldDef("isHeadOffice","Head office", FieldType.Toggle),
                    new FieldDef("gstin","Branch GSTIN", FieldType.Text),
                    new FieldDef("email","Email", FieldType.Email, section:"Contact"),
                    new FieldDef("phone","Phone", FieldType.Phone),
                    new FieldDef("addressLine1","Address line 1", FieldType.Text, section:"Address"),
                    new FieldDef("addressLine2","Address line 2", FieldType.Text),
                    new FieldDef("city","City", FieldType.Text),
                    new FieldDef("stateId","State", FieldType.Lookup, lookup: LookupKind.State, display:"stateName"),
                    new FieldDef("pinCode","PIN code", FieldType.Text),
                    new FieldDef("remarks","Remarks", FieldType.Multiline),
                },
                ItemTitle = e => J.Str(e, "branchName", "—"),
                ItemSub = e => Join(J.Str(e,"branchCode"), J.Str(e,"city")),
                ItemTrail = e => J.Bool(e, "isHeadOffice") ? "Head office" : null,
                List = org.GetBranchesAsync,
                GetOne = org.GetBranchAsync,
                Create = (cid, body) => org.SaveBranchAsync(cid, 0, body),
                Update = org.SaveBranchAsync,
                Delete = org.DeleteBranchAsync,
            },
            new SubDef
            {
                Key = "years", Title = "Financial years", Icon = "calendar",
                Fields = new()
                {
                    new FieldDef("yearCode","Year code", FieldType.Text, true, section:"Financial year",
                        lockOnEdit: true, placeholder:"e.g. FY2026-27"),
                    new FieldDef("yearName","Year name", FieldType.Text, true),
                    new FieldDef("startDate","Start date", FieldType.Date, true, lockOnEdit: true),
                    new FieldDef("endDate","End date", FieldType.Date, true, lockOnEdit: true),
                    new FieldDef("isCurrent","Current year", FieldType.Toggle),
                    new FieldDef("isClosed","Closed", FieldType.Toggle),
                    new FieldDef("isLocked","Locked", FieldType.Toggle),
                },
                ItemTitle = e => J.Str(e, "yearName", "—"),
                ItemSub = e => $"{Fmt.Date(J.Date(e,"startDate"))} – {Fmt.Date(J.Date(e,"endDate"))}",
                ItemTrail = e => J.Bool(e, "isCurrent") ? "Current" : (J.Bool(e, "isClosed") ? "Closed" : null),
                List = org.GetFinancialYearsAsync,
                GetOne = org.GetFinancialYearAsync,
                Create = (cid, body) => org.SaveFinancialYearAsync(cid, 0, body),
                Update = org.SaveFinancialYearAsync,
            },
        };
        // Stores the definition under the key "company".
        Add(me);
    }

    /// <summary>Map a typed API result to the generic JsonElement list result.</summary>
    private static ApiResult<List<JsonElement>> Ls<T>(ApiResult<List<T>> r)
        => new()
        {
            Success = r.Success, Message = r.Message, Errors = r.Errors,
            Data = r.Success && r.Data != null ? J.ToEls(r.Data) : new List<JsonElement>(),
        };

    /// <summary>
    /// Unlike Ls, it copies only Success and Message, not Errors, and it drops paging totals. On
    /// failure Data becomes an empty list rather than converted items.
    /// </summary>
    private static ApiResult<List<JsonElement>> Pg<T>(PagedResult<T> r)
        => new()
        {
            Success = r.Success, Message = r.Message,
            Data = r.Success ? J.ToEls(r.Data) : new List<JsonElement>(),
        };

    /// <summary>
    /// Skips null, empty and whitespace-only parts before joining with " · ". For example, ("BR01",
    /// "", "Pune") gives "BR01 · Pune", and all-blank input gives "".
    /// </summary>
    private static string Join(params string[] parts)
        => string.Join(" · ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
}
