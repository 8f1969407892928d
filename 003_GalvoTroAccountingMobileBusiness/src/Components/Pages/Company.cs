/*
 * Loads the signed-in user's companies through AuthService, then either enters one automatically,
 * lists them to pick from, shows an empty or blocked state, or shows an inline form to create a
 * company. BuildRenderTree builds the markup by hand and picks exactly one card body from
 * _loading, _error, _showCreate and the company list, checked in a fixed priority order. Choosing
 * a company and creating one both end the same way: Auth.SelectCompanyAsync, then
 * LookupService.ClearCache, then a history-replacing navigation to the setup wizard or home. The
 * _selectingId and _creating flags stop overlapping selections and submits, and disable controls
 * while a call is pending. OnInitializedAsync runs first and makes sure a session exists,
 * redirecting to login otherwise, before LoadAsync fetches the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Model.DTOs.Organization;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

/// <summary>
/// The company picker shown after sign-in: the user's companies plus an
/// "Add business" action. Selecting a company switches the session to it
/// (AuthService.SelectCompanyAsync) and opens the setup wizard or home.
/// </summary>
[Microsoft.AspNetCore.Components.Layout(typeof(Layout.AuthLayout))]
[Route("/company")]
public class Company : ComponentBase
{
    [Inject] NavigationManager Nav { get; set; } = default!;
    [Inject] LookupService Lookups { get; set; } = default!;
    [Inject] ISetupWizardHttpService Wizard { get; set; } = default!;
    [Inject] IOrganizationHttpService Org { get; set; } = default!;
    [Inject] AuthService Auth { get; set; } = default!;

    // ?switch=1 (from the in-app switcher) always shows the list instead of auto-entering the last company.
    [SupplyParameterFromQuery(Name = "switch")] public string? Switch { get; set; }

    /// <summary>
    /// Starts true so the first render, which happens before OnInitializedAsync finishes its
    /// awaits, shows the spinner instead of an empty list.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Set by a failed LoadAsync or SelectAsync; any non-empty value makes BuildRenderTree show the
    /// error state, whose retry reruns LoadAsync.
    /// </summary>
    private string? _error;
    /// <summary>
    /// Id of the company currently being entered; while non-null every company card and the add
    /// card are disabled and SelectAsync returns at once.
    /// </summary>
    private int? _selectingId;
    /// <summary>
    /// Replaced only by a successful LoadAsync; a failed reload keeps the previous list.
    /// </summary>
    private List<CompanyOptionDto> _companies = new();

    // Add business form state and the lookups for its dropdowns.
    private bool _showCreate;
    /// <summary>
    /// True for the whole of CreateAsync and reset in its finally block; it disables sign-out, the
    /// back button, every input and the submit button.
    /// </summary>
    private bool _creating;
    private string? _createError;
    /// <summary>
    /// One instance serves as the EditForm model for the page's lifetime, so typed values survive
    /// going back to the list and reopening the form.
    /// </summary>
    private readonly NewCompany _form = new();
    /// <summary>
    /// Starts empty; ShowCreate treats an empty EntityTypes list as "not loaded yet".
    /// </summary>
    private CompanyProfileLookups _lookups = new();

    /// <summary>
    /// Sequence numbers are constants at each call site so Blazor's diff can match frames between
    /// renders; helpers open a region so their own numbering can restart at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenComponent<PageTitle>(0);
        b.AddComponentParameter(1, "ChildContent", (RenderFragment)(t => t.AddContent(0, "Select company")));
        b.CloseComponent();

        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "auth-page");
        BuildHero(b, 4);

        b.OpenElement(5, "section");
        b.AddAttribute(6, "class", "auth-card");
        // Branch order decides the screen. For example, a user without add permission whose two
        // companies both await setup gets the "setup not finished" message rather than a list of
        // two disabled cards.
        if (_loading)
        {
            b.AddMarkupContent(7, "<div class=\"center-pad\"><div class=\"spinner dark\"></div></div>");
            b.AddMarkupContent(8, "<p class=\"muted small\" style=\"text-align:center\">Loading your companies…</p>");
        }
        else if (!string.IsNullOrEmpty(_error))
        {
            b.OpenComponent<States>(9);
            b.AddComponentParameter(10, "Mode", "error");
            b.AddComponentParameter(11, "Title", "Couldn't load companies");
            b.AddComponentParameter(12, "Message", _error);
            b.AddComponentParameter(13, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            b.CloseComponent();
        }
        else if (_showCreate && Auth.CanAddCompany)
        {
            BuildCreate(b, 14);
        }
        else if (_companies.Count == 0 && !Auth.CanAddCompany)
        {
            // Reached only when the user has no companies and cannot add one, so no action button
            // is offered.
            b.OpenComponent<States>(15);
            b.AddComponentParameter(16, "Title", "No company access yet");
            b.AddComponentParameter(17, "Message", "Ask your company administrator to add or enable you, then sign in again.");
            b.AddComponentParameter(18, "IconName", "building");
            b.CloseComponent();
        }
        else if (!Auth.CanAddCompany && _companies.Count > 0 && _companies.All(c => c.AwaitingSetup))
        {
            // Names are joined with commas, so companies named A and B give "Ask the administrator
            // of A, B to complete…". "Check again" reruns LoadAsync, which can then enter a
            // company automatically.
            b.OpenComponent<States>(19);
            b.AddComponentParameter(20, "Title", "Company setup is not finished");
            b.AddComponentParameter(21, "Message",
                "Ask the administrator of " + string.Join(", ", _companies.Select(c => c.CompanyName)) +
                " to complete the company setup, then check again.");
            b.AddComponentParameter(22, "IconName", "building");
            b.AddComponentParameter(23, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenElement(0, "button");
                c.AddAttribute(1, "class", "btn btn-primary");
                c.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
                c.AddContent(3, "Check again");
                c.CloseElement();
            }));
            b.CloseComponent();
        }
        else if (_companies.Count == 0)
        {
            // The no-permission empty case was handled above, so here the user can add a company
            // and the button opens the form through ShowCreate.
            b.OpenComponent<States>(24);
            b.AddComponentParameter(25, "Title", "No companies yet");
            b.AddComponentParameter(26, "Message", "Create your first company to start managing accounts, invoices and more.");
            b.AddComponentParameter(27, "IconName", "building");
            b.AddComponentParameter(28, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenElement(0, "button");
                c.AddAttribute(1, "class", "btn btn-primary");
                c.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowCreate));
                AddIcon(c, 3, "plus");
                c.AddContent(4, " Add business");
                c.CloseElement();
            }));
            b.CloseComponent();
        }
        else
        {
            // Every remaining case lands here, including a mix of ready companies and companies
            // awaiting setup.
            BuildCompanyList(b, 29);
        }
        b.CloseElement();
        b.CloseElement();
    }

    /// <summary>Brand row with sign-out, greeting and intro text.</summary>
    private void BuildHero(RenderTreeBuilder b, int seq)
    {
        b.OpenRegion(seq);
        b.OpenElement(0, "section");
        b.AddAttribute(1, "class", "auth-hero");

        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "row between");
        b.AddMarkupContent(4, "<div class=\"brand-row\"><img class=\"logo-img\" src=\"logo.png\" alt=\"Norbeza\"><span>GalvoTro</span></div>");
        b.OpenElement(5, "button");
        b.AddAttribute(6, "class", "btn btn-sm");
        b.AddAttribute(7, "style", "background:rgba(255,255,255,.14);color:#fff;border-color:transparent");
        b.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOut));
        // Sign-out is blocked while a company is being created, so the session is not ended
        // partway through CreateAsync.
        b.AddAttribute(9, "disabled", _creating);
        AddIcon(b, 10, "log-out", 16);
        b.AddMarkupContent(11, " Sign out");
        b.CloseElement();
        b.CloseElement();

        b.OpenElement(12, "h1");
        b.AddContent(13, "Hi ");
        // AddContent adds the display name as encoded text, unlike the AddMarkupContent calls
        // around it.
        b.AddContent(14, Auth.DisplayName);
        b.AddContent(15, ", pick a business");
        b.CloseElement();
        b.AddMarkupContent(16, "<p>Invoices, ledgers, GST and reports are kept separate for each company. You can switch any time from More.</p>");

        b.CloseElement();
        b.CloseRegion();
    }

    /// <summary>The Add-business screen: back button, heading and the form.</summary>
    private void BuildCreate(RenderTreeBuilder b, int seq)
    {
        b.OpenRegion(seq);
        b.OpenElement(0, "button");
        b.AddAttribute(1, "type", "button");
        b.AddAttribute(2, "class", "btn btn-ghost btn-sm mb");
        b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToList));
        b.AddAttribute(4, "disabled", _creating);
        AddIcon(b, 5, "arrow-left", 16);
        b.AddContent(6, " ");
        // With companies present the button says "Back to companies"; otherwise it returns to the
        // "No companies yet" state and just says "Back".
        b.AddContent(7, _companies.Count > 0 ? "Back to companies" : "Back");
        b.CloseElement();

        b.AddMarkupContent(8, "<h2 style=\"font-size:19px\">Let's set up your business</h2>");
        b.AddMarkupContent(9, "<p class=\"muted small mb\">A few details to get started. You can complete the rest later.</p>");

        b.OpenComponent<EditForm>(10);
        b.AddComponentParameter(11, "Model", _form);
        // OnValidSubmit fires only after the DataAnnotationsValidator accepts the NewCompany
        // attributes, so CreateAsync works with values that have already been validated.
        b.AddComponentParameter(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, CreateAsync));
        // The EditContext argument is ignored; BuildCreateFields reads _form directly.
        b.AddComponentParameter(13, "ChildContent", (RenderFragment<EditContext>)(_ => BuildCreateFields));
        b.CloseComponent();
        b.CloseRegion();
    }

    private void BuildCreateFields(RenderTreeBuilder b)
    {
        // The validator must sit inside the EditForm so the NewCompany attributes are checked on
        // submit and whenever a field changes.
        b.OpenComponent<DataAnnotationsValidator>(0);
        b.CloseComponent();

        // Only fields given a validateFor expression show a ValidationMessage under the input.
        AddField(b, 1, "<label>Company name <span class=\"req\">*</span></label>",
            TextInput(_form.CompanyName, v => _form.CompanyName = v, () => _form.CompanyName, "e.g. Acme Traders Pvt Ltd"),
            () => _form.CompanyName);

        AddField(b, 2, "<label>Company code <span class=\"req\">*</span></label>",
            TextInput(_form.CompanyCode, v => _form.CompanyCode = v, () => _form.CompanyCode, "Short unique code, e.g. ACME001", autocapitalize: "characters"),
            () => _form.CompanyCode);

        AddField(b, 3, "<label>Legal name <span class=\"muted\">(optional)</span></label>",
            TextInput(_form.LegalName, v => _form.LegalName = v, () => _form.LegalName, "As registered with authorities"));

        AddField(b, 4, "<label>Business type <span class=\"muted\">(optional)</span></label>",
            SelectInput(_form.EntityType, v => _form.EntityType = v, () => _form.EntityType, "Select business type…", _lookups.EntityTypes),
            () => _form.EntityType);

        AddField(b, 5, "<label>Industry <span class=\"muted\">(optional)</span></label>",
            SelectInput(_form.IndustryCode, v => _form.IndustryCode = v, () => _form.IndustryCode, "Select industry…", _lookups.Industries),
            () => _form.IndustryCode);

        AddField(b, 6, "<label>MSME category <span class=\"muted\">(optional)</span></label>",
            SelectInput(_form.MsmeCategory, v => _form.MsmeCategory = v, () => _form.MsmeCategory, "Select…", _lookups.MsmeCategories));

        // The Udyam registration only applies to an MSME category.
        if (_form.MsmeCategory is "Micro" or "Small" or "Medium")
        {
            AddField(b, 7, "<label>Udyam number <span class=\"muted\">(optional)</span></label>",
                TextInput(_form.UdyamNumber, v => _form.UdyamNumber = v, () => _form.UdyamNumber, "UDYAM-MH-01-0012345", autocapitalize: "characters"),
                () => _form.UdyamNumber);
        }

        b.OpenElement(8, "div");
        b.AddAttribute(9, "class", "form-grid");
        AddField(b, 10, "<label>Primary email</label>",
            TextInput(_form.Email, v => _form.Email = v, () => _form.Email, "contact@yourcompany.com", type: "email"),
            () => _form.Email);
        AddField(b, 11, "<label>Primary phone</label>",
            TextInput(_form.Phone, v => _form.Phone = v, () => _form.Phone, "+91 9XXXXXXXXX", type: "tel"));
        b.CloseElement();

        AddField(b, 12, "<label>Store domain <span class=\"muted\">(optional)</span></label>",
            TextInput(_form.Domain, v => _form.Domain = v, () => _form.Domain, "shop.yourcompany.com", autocapitalize: "none"),
            () => _form.Domain);

        // Shows either a lookup-load failure from ShowCreate or a create or selection failure from
        // CreateAsync.
        if (!string.IsNullOrEmpty(_createError))
        {
            b.OpenElement(13, "div");
            b.AddAttribute(14, "class", "banner err mb");
            AddIcon(b, 15, "alert");
            b.OpenElement(16, "span");
            b.AddContent(17, _createError);
            b.CloseElement();
            b.CloseElement();
        }

        b.OpenElement(18, "button");
        b.AddAttribute(19, "type", "submit");
        b.AddAttribute(20, "class", "btn btn-primary btn-block");
        b.AddAttribute(21, "disabled", _creating);
        // While creating, the button content switches to a spinner and the button is disabled,
        // which stops a second submit.
        if (_creating)
        {
            b.AddMarkupContent(22, "<span class=\"spinner sm\"></span>");
            b.AddMarkupContent(23, "<span>Creating &amp; signing in…</span>");
        }
        else
        {
            AddIcon(b, 24, "plus");
            b.AddMarkupContent(25, "<span>Create company &amp; continue</span>");
        }
        b.CloseElement();
    }

    /// <summary>The list of the user's companies, plus the Add-business card when allowed.</summary>
    private void BuildCompanyList(RenderTreeBuilder b, int seq)
    {
        b.OpenRegion(seq);
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "row between mb");
        b.OpenElement(2, "div");
        b.AddMarkupContent(3, "<h2 style=\"font-size:19px\">Your businesses</h2>");
        b.OpenElement(4, "p");
        b.AddAttribute(5, "class", "muted small");
        // The count and noun are built separately: 1 gives "1 company" and 3 gives "3 companies".
        b.AddContent(6, _companies.Count);
        b.AddContent(7, " ");
        b.AddContent(8, _companies.Count == 1 ? "company" : "companies");
        b.AddMarkupContent(9, " · tap one to continue");
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();

        if (!string.IsNullOrEmpty(_error))
        {
            b.OpenElement(10, "div");
            b.AddAttribute(11, "class", "banner err mb");
            b.OpenElement(12, "span");
            b.AddContent(13, _error);
            b.CloseElement();
            b.CloseElement();
        }

        foreach (var c in _companies)
        {
            var selecting = _selectingId == c.Id;
            b.OpenElement(14, "button");
            b.AddAttribute(15, "class", "company-card");
            // A card is disabled while any selection is pending, and permanently when its company
            // awaits setup, so such companies cannot be entered from here.
            b.AddAttribute(16, "disabled", _selectingId is not null || c.AwaitingSetup);
            // A C# foreach gives each iteration its own c, so every card's lambda passes its own
            // company to SelectAsync.
            b.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(c)));

            b.OpenElement(18, "span");
            b.AddAttribute(19, "class", "avatar");
            b.AddContent(20, Fmt.Initials(c.CompanyName));
            b.CloseElement();

            b.OpenElement(21, "span");
            b.AddAttribute(22, "class", "grow");
            b.OpenElement(23, "span");
            b.AddAttribute(24, "class", "bold");
            b.AddAttribute(25, "style", "display:block");
            b.AddContent(26, c.CompanyName);
            b.CloseElement();
            b.OpenElement(27, "span");
            b.AddAttribute(28, "class", "muted small");
            b.AddContent(29, c.CompanyCode);
            b.AddContent(30, string.IsNullOrWhiteSpace(c.LegalName) ? "" : " · " + c.LegalName);
            b.CloseElement();
            b.CloseElement();

            if (!c.IsActive)
                b.AddMarkupContent(31, "<span class=\"badge bad\">Inactive</span>");
            // The badge uses the same "Completed" status string that SelectAsync uses to route to
            // the setup wizard.
            if (c.AwaitingSetup || c.SetupStatus != "Completed")
                b.AddMarkupContent(32, "<span class=\"badge warn\">Setup pending</span>");
            // The spinner appears only on the card whose id matches _selectingId; every other card
            // keeps its chevron.
            if (selecting)
                b.AddMarkupContent(33, "<span class=\"spinner dark sm\"></span>");
            else
                AddIcon(b, 34, "chevron-right");
            b.CloseElement();
        }

        if (Auth.CanAddCompany)
        {
            b.OpenElement(35, "button");
            b.AddAttribute(36, "class", "company-card add");
            b.AddAttribute(37, "disabled", _selectingId is not null);
            b.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowCreate));
            b.OpenElement(39, "span");
            b.AddAttribute(40, "class", "avatar");
            AddIcon(b, 41, "plus");
            b.CloseElement();
            b.AddMarkupContent(42, "<span class=\"grow\"><span class=\"bold\" style=\"display:block\">Add business</span><span class=\"muted small\">Set up another company</span></span>");
            b.CloseElement();
        }
        b.CloseRegion();
    }

    /// <summary>
    /// The region lets callers pass a single sequence number; Size is set only when given,
    /// otherwise Icon keeps its own default.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder b, int seq, string name, int? size = null)
    {
        b.OpenRegion(seq);
        b.OpenComponent<Icon>(0);
        b.AddComponentParameter(1, "Name", name);
        if (size is not null) b.AddComponentParameter(2, "Size", size.Value);
        b.CloseComponent();
        b.CloseRegion();
    }

    /// <summary>A labelled form field, with a validation message when <paramref name="validateFor"/> is given.</summary>
    private static void AddField(RenderTreeBuilder b, int seq, string label, RenderFragment input, Expression<Func<string?>>? validateFor = null)
    {
        b.OpenRegion(seq);
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "field");
        b.AddMarkupContent(2, label);
        b.AddContent(3, input);
        if (validateFor is not null)
        {
            b.OpenComponent<ValidationMessage<string>>(4);
            b.AddComponentParameter(5, "For", validateFor);
            b.CloseComponent();
        }
        b.CloseElement();
        b.CloseRegion();
    }

    /// <summary>
    /// The returned fragment closes over value, but BuildCreateFields runs again on each render, so
    /// the value is always current. ValueExpression should point at the same _form property as
    /// AddField's validateFor so messages line up with their field.
    /// </summary>
    private RenderFragment TextInput(string? value, Action<string> set, Expression<Func<string?>> expr, string placeholder,
        string? type = null, string? autocapitalize = null) => b =>
    {
        b.OpenComponent<InputText>(0);
        b.AddComponentParameter(1, "class", "input");
        if (type is not null) b.AddComponentParameter(2, "type", type);
        b.AddComponentParameter(3, "placeholder", placeholder);
        if (autocapitalize is not null) b.AddComponentParameter(4, "autocapitalize", autocapitalize);
        // _creating is read when the fragment runs, not when TextInput is called.
        b.AddComponentParameter(5, "disabled", _creating);
        b.AddComponentParameter(6, "Value", value);
        b.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, set));
        b.AddComponentParameter(8, "ValueExpression", expr);
        b.CloseComponent();
    };

    /// <summary>
    /// The prompt option has an empty value, so choosing it sets the property to ""; CreateAsync
    /// later turns that into null through apn.
    /// </summary>
    private RenderFragment SelectInput(string? value, Action<string> set, Expression<Func<string?>> expr, string prompt,
        IEnumerable<ProfileOption> options) => b =>
    {
        b.OpenComponent<InputSelect<string>>(0);
        b.AddComponentParameter(1, "class", "input");
        b.AddComponentParameter(2, "disabled", _creating);
        b.AddComponentParameter(3, "Value", value);
        b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, set));
        b.AddComponentParameter(5, "ValueExpression", expr);
        b.AddComponentParameter(6, "ChildContent", (RenderFragment)(o =>
        {
            o.AddMarkupContent(0, $"<option value>{prompt}</option>");
            // With _lookups still empty, only the prompt option is rendered.
            foreach (var option in options)
            {
                o.OpenElement(1, "option");
                o.AddAttribute(2, "value", option.Code);
                o.AddContent(3, option.Name);
                o.CloseElement();
            }
        }));
        b.CloseComponent();
    };

    /// <summary>
    /// InitializeAsync is called only when no session exists. A Login result replaces the history
    /// entry with /login so Back does not return here; in every other case LoadAsync runs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (Auth.Session is null && await Auth.InitializeAsync() == StartupRoute.Login)
        {
            Nav.NavigateTo("/login", replace: true); return;
        }
        await LoadAsync();
    }

    /// <summary>
    /// Also used as the retry and "Check again" callback.
    /// </summary>
    private async Task LoadAsync()
    {
        // Resetting both flags before the await lets the render that happens during the call show
        // the spinner instead of the old error.
        _loading = true; _error = null;
        var (success, message, companies) = await Auth.GetMyCompaniesAsync();
        _loading = false;

        // Uses a default message when the service returns none, and leaves _companies unchanged.
        if (!success) { _error = message ?? "Could not load your companies."; return; }
        _companies = companies;

        if (Switch == "1") return;   // showing the switcher — user picks explicitly

        // Auto-enter the company the user last worked in if it's still in the list and
        // active; otherwise a single active company goes straight in.
        var last = _companies.FirstOrDefault(c => c.Id == Auth.Session?.LastCompanyId && c.IsActive);
        // Example: A (id 5, active) and B (id 7, inactive) with LastCompanyId 7. B is skipped as
        // inactive, A is the only active company, so A is chosen and entered unless it awaits
        // setup. With two active companies and no match, nothing is chosen and the list is shown.
        last ??= _companies.Count(c => c.IsActive) == 1 ? _companies.First(c => c.IsActive) : null;
        // Companies awaiting setup are never entered automatically.
        if (last is not null && !last.AwaitingSetup) await SelectAsync(last);
    }

    /// <summary>Lookups for the Add-business form, loaded when the form opens.</summary>
    private async Task ShowCreate()
    {
        // The form opens before the await, so it shows with empty dropdowns while the lookups
        // load.
        _createError = null;
        _showCreate = true;
        // Lookups are fetched once per page instance. After a failure EntityTypes stays empty, so
        // reopening the form tries again.
        if (_lookups.EntityTypes.Count == 0)
        {
            var r = await Wizard.GetLookupsAsync();
            if (r.Success && r.Data is not null)
                _lookups = r.Data;
            else
                _createError = "Could not load business type options. Please retry.";
        }
    }

    /// <summary>Leaves the Add-business form back to the list.</summary>
    private void BackToList()
    {
        // Leaving is refused while a create call is running.
        if (_creating) return;
        _createError = null;
        _showCreate = false;
    }

    /// <summary>
    /// Creates the company; empty optional fields are sent as null (see <see cref="apn"/>).
    /// </summary>
    private async Task CreateAsync()
    {
        // Stops a second submit while the first is still running.
        if (_creating) return;
        _creating = true;
        _createError = null;
        try
        {
            // Code and name have passed the Required checks and are trimmed directly; every
            // optional field goes through apn.
            var r = await Org.CreateCompanyAsync(new CreateCompanyRequest
            {
                CompanyCode = _form.CompanyCode.Trim(),
                CompanyName = _form.CompanyName.Trim(),
                LegalName = apn(_form.LegalName),
                Email = apn(_form.Email),
                Phone = apn(_form.Phone),
                Domain = apn(_form.Domain),
                EntityType = apn(_form.EntityType),
                IndustryCode = apn(_form.IndustryCode),
                MsmeCategory = apn(_form.MsmeCategory),
                UdyamNumber = apn(_form.UdyamNumber)
            });
            // On failure the user stays on the form with a message; the finally block re-enables
            // it.
            if (!r.Success || r.Data is null)
            { _createError = J.Error(r, "Could not create the company. Please try again."); return; }

            var entry = await Auth.SelectCompanyAsync(r.Data.Id);   // switches the session to the new company
            // If the switch fails, its message is shown on the form and no navigation happens.
            if (!entry.Success) { _createError = entry.Message; return; }
            Lookups.ClearCache();   // each company has its own lookup data
            // The route depends on the new company's SetupStatus, just as SelectAsync does for
            // existing ones.
            Nav.NavigateTo(r.Data.SetupStatus != "Completed" ? "/setup-wizard" : "/home", replace: true);
        }
        finally { _creating = false; }
    }

    /// <summary>Trims a form string, or null when blank.</summary>
    internal static string? apn(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

    /// <summary>
    /// Called from a card click or automatically from LoadAsync; the guard stops a second selection
    /// while one is pending.
    /// </summary>
    private async Task SelectAsync(CompanyOptionDto c)
    {
        if (_selectingId is not null) return;
        _selectingId = c.Id; _error = null;
        // Rendering before the await shows the spinner and disabled cards immediately.
        StateHasChanged();

        var entry = await Auth.SelectCompanyAsync(c.Id);
        // Cleared before the result is checked, so the cards are enabled again after a failure.
        _selectingId = null;

        // Setting _error switches BuildRenderTree to the error state, whose retry reloads the
        // list.
        if (!entry.Success) { _error = entry.Message; return; }
        Lookups.ClearCache();   // each company has its own lookup data
        Nav.NavigateTo(c.SetupStatus != "Completed" ? "/setup-wizard" : "/home", replace: true);
    }

    private async Task SignOut()
    {
        // Logout finishes before navigating, and replace keeps this page out of the back history.
        await Auth.LogoutAsync();
        Nav.NavigateTo("/login", replace: true);
    }

    /// <summary>
    /// Add-business form model (CompanyName required &lt;=200, CompanyCode 2-50
    /// letters/digits/-/_, LegalName and Email &lt;=200, Phone &lt;=40, Domain &lt;=255).
    /// </summary>
    private sealed class NewCompany
    {
        /// <summary>
        /// The DataAnnotationsValidator in BuildCreateFields enforces these attributes before
        /// CreateAsync runs.
        /// </summary>
        [Required(ErrorMessage = "Company name is required."), StringLength(200)]
        public string CompanyName { get; set; } = "";

        /// <summary>
        /// Examples: "ACME-01" passes, "ACME 01" fails because of the space, and "A" fails the
        /// length check.
        /// </summary>
        [Required(ErrorMessage = "Company code is required."), StringLength(50, MinimumLength = 2, ErrorMessage = "Code must be 2–50 characters."),
         RegularExpression(@"^[A-Za-z0-9_-]+$", ErrorMessage = "Use letters, digits, dashes or underscores only.")]
        public string CompanyCode { get; set; } = "";

        [StringLength(200)] public string? LegalName { get; set; }
        [EmailAddress(ErrorMessage = "Enter a valid email address."), StringLength(200)] public string? Email { get; set; }
        [StringLength(40)] public string? Phone { get; set; }
        /// <summary>
        /// Each label is 1–63 letters, digits or hyphens and cannot start or end with a hyphen, and
        /// at least two labels are needed. So "shop.example.com" passes, while "localhost" and
        /// "-a.com" fail. A blank value skips the pattern check.
        /// </summary>
        [StringLength(255), RegularExpression(@"^(?!-)[a-zA-Z0-9-]{1,63}(?<!-)(\.(?!-)[a-zA-Z0-9-]{1,63}(?<!-))+$", ErrorMessage = "Enter a valid domain, e.g. shop.yourcompany.com")] public string? Domain { get; set; }
        /// <summary>
        /// These start as "", matching the empty prompt option in SelectInput.
        /// </summary>
        public string EntityType { get; set; } = "";
        public string IndustryCode { get; set; } = "";
        public string? MsmeCategory { get; set; }
        /// <summary>
        /// (?i) makes the whole pattern case-insensitive, so "udyam-ka-12-3456789" also matches:
        /// two letters, then two digits, then seven digits.
        /// </summary>
        [RegularExpression(@"^(?i)UDYAM-[A-Z]{2}-\d{2}-\d{7}$", ErrorMessage = "Format: UDYAM-XX-00-0000000")] public string? UdyamNumber { get; set; }
    }
}
