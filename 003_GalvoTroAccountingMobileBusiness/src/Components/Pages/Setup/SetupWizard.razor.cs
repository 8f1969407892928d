/*
 * Walks a signed-in user through first-time company setup in up to four steps, with the markup
 * built by hand through RenderTreeBuilder. OnInitializedAsync checks the session, the company and
 * the add-company permission, and then LoadAsync fetches the lookup lists and the server's wizard
 * state and picks the starting step from that state. Each server call that returns a
 * SetupWizardState goes through RunAsync, which blocks double submits with _busy, shows failures
 * in _message and passes the new state to Apply; _step itself only changes locally after a call
 * succeeds. The Template method adds a separate package preview (_tpl) and its own install path in
 * InstallAsync. Finishing or skipping leaves for the home page only once the returned state
 * reports onboarding as completed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Model.DTOs.Organization;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Setup;

/// <summary>
/// First-run wizard for a new company: business details -> setup method
/// -> review and install -> finish. Completion or skipping releases the
/// user into the app.
/// </summary>
[Route("/setup-wizard")]
[Layout(typeof(AuthLayout))]
public class SetupWizard : ComponentBase
{
	[Inject] private NavigationManager Nav { get; set; } = default!;
	[Inject] private ISetupWizardHttpService Wizard { get; set; } = default!;
	[Inject] private AuthService Auth { get; set; } = default!;

	/// <summary>
	/// Starts empty, so each select shows only its placeholder until LoadAsync replaces it with the
	/// server's lookups.
	/// </summary>
	private CompanyProfileLookups _lookups = new();
	/// <summary>
	/// Null until the first successful load, and step content renders only when it is non-null;
	/// Apply replaces it wholesale after every successful call.
	/// </summary>
	private SetupWizardState? _state;
	/// <summary>
	/// Starts true so the first render, before OnInitializedAsync finishes its awaits, shows the
	/// spinner rather than an empty card.
	/// </summary>
	private bool _loading = true;
	/// <summary>
	/// Held by RunAsync and InstallAsync for the length of a server call; every button and input
	/// renders disabled while it is set, and the handlers return early, so a second click mid-await
	/// sends no second request.
	/// </summary>
	private bool _busy;
	/// <summary>
	/// A load failure: when set, the error state with a retry replaces the whole step area.
	/// </summary>
	private string? _fatal;
	/// <summary>
	/// A non-fatal error shown as a banner above the current step; each new call clears it first.
	/// </summary>
	private string? _message;

	/// 1..4 — chosen locally as each step is submitted.
	private int _step = 1;

	/// <summary>
	/// The method code picked on the method screen; Apply only fills it from the server while it is
	/// null, so a pick made on this visit survives later state refreshes.
	/// </summary>
	private string? _method;

	/// <summary>
	/// The profile fields start as empty strings to match the placeholder option, whose value is
	/// empty; SaveProfileAsync turns empty strings back into null before sending.
	/// </summary>
	private string? _entityType = "";
	private string? _industry = "";
	private string? _msme = "";
	private string? _udyam = "";

	/// <summary>
	/// Indexed with _step - 1 in the header, so _step has to stay within 1 to 4.
	/// </summary>
	private static readonly string[] _stepNames =
		["Business profile", "Setup method", "Review & install", "Finish"];

	/// <summary>The company is ready once core setup is in place and, for the
	/// Template method, a package was actually installed (when one exists).</summary>
	private bool PackageInstalled =>
		_state is not null && _state.IsCoreProvisioned
		&& (_state.SetupMethod != "Template"
			|| !_state.TemplatesAvailable || _state.IsTemplateApplied);

	/// <summary>Template-details view of the same package.</summary>
	private TemplatePreviewResponse? _tpl;
	/// <summary>
	/// True while the package preview is being fetched; the review step shows a preparing message
	/// and keeps Install disabled meanwhile.
	/// </summary>
	private bool _tplLoading;
	/// <summary>
	/// Counts from the last template install on this visit; InstallAsync is the only place it is
	/// set, so after a reload the installed banner does not appear.
	/// </summary>
	private ApplyTemplateResult? _lastResult;

	private async Task LoadTemplatePreviewAsync()
	{
		// Only the Template method has a package to preview; for other methods _tpl is left as it
		// was.
		if (_state?.SetupMethod != "Template") return;
		_tplLoading = true;
		var r = await Wizard.GetTemplatePreviewAsync();
		// On failure the earlier _tpl, if any, stays in place and the reason goes to the banner.
		if (r.Success && r.Data is not null) _tpl = r.Data;
		else _message = string.IsNullOrWhiteSpace(r.Message) ? "Could not load your package." : r.Message;
		_tplLoading = false;
	}

	/// <summary>
	/// Installs the recommended package when templates are available, otherwise
	/// falls back to core accounting setup. A failure keeps the user here with
	/// the server's message.
	/// </summary>
	private async Task InstallAsync()
	{
		// The template path needs both the Template method and a loaded preview that has
		// templates; any other case, such as a preview that reports none, falls through to core
		// setup. The busy guard is written inline because this call returns an ApplyTemplateResult
		// wrapper that RunAsync does not accept.
		if (_state?.SetupMethod == "Template" && _tpl is { HasTemplates: true })
		{
			if (_busy) return;
			_busy = true;
			_message = null;
			try
			{
				// An empty selection is sent; this page never builds a per-item selection and
				// points users to the web app for that.
				var r = await Wizard.ApplyTemplateAsync([]);
				if (!r.Success || r.Data is null)
				{
					_message = string.IsNullOrWhiteSpace(r.Message) ? "That did not work. Please try again." : r.Message;
					return;
				}
				// Applying the returned state lets PackageInstalled turn true once
				// IsTemplateApplied is set, which swaps Install for Continue on the next render.
				Apply(r.Data.State);
				_lastResult = r.Data.Result;
			}
			finally
			{
				_busy = false;
			}
			// Runs only on success, because the failure branch returns from inside the try; it
			// refreshes the new and existing counts after _busy is cleared.
			await LoadTemplatePreviewAsync();
			return;
		}

		// Core setup does not move the step; the review screen re-renders and shows Continue once
		// PackageInstalled becomes true.
		await ApplyCoreAsync();
	}

	/// <summary>
	/// Each call site has a fixed sequence number so the renderer can match elements between
	/// renders; the step helpers run inside regions and number from 0.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<PageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Set up your company")));
		builder.CloseComponent();

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "auth-page");

		builder.OpenElement(4, "section");
		builder.AddAttribute(5, "class", "auth-hero");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "row between");
		builder.AddMarkupContent(8, "<div class=\"brand-row\"><img class=\"logo-img\" src=\"logo.png\" alt=\"Norbeza\"><span>GalvoTro</span></div>");
		builder.OpenElement(9, "button");
		builder.AddAttribute(10, "class", "btn btn-sm");
		builder.AddAttribute(11, "style", "background:rgba(255,255,255,.14);color:#fff;border-color:transparent");
		// Switch is offered on every step and only disabled while a call is running.
		builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchCompany));
		builder.AddAttribute(13, "disabled", _busy);
		builder.AddContent(14, "Switch");
		builder.CloseElement();
		builder.CloseElement();
		builder.OpenElement(15, "h1");
		builder.AddContent(16, "Set up ");
		builder.AddContent(17, _state?.CompanyName ?? "your company");
		builder.CloseElement();
		builder.OpenElement(18, "p");
		// With _step 3 this shows "Step 3 of 4 · Review & install".
		builder.AddContent(19, $"Step {_step} of 4 · {_stepNames[_step - 1]}");
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(20, "section");
		builder.AddAttribute(21, "class", "auth-card");

		// Hidden while loading because _state is still null, and hidden on the finish step, where
		// Finish setup ends onboarding instead.
		if (_state is { IsCompleted: false } && _step < 4)
		{
			builder.OpenElement(22, "div");
			builder.AddAttribute(23, "style", "text-align:right;margin-bottom:6px");
			builder.OpenElement(24, "button");
			builder.AddAttribute(25, "type", "button");
			builder.AddAttribute(26, "class", "btn btn-ghost btn-sm");
			builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SkipAllAsync));
			builder.AddAttribute(28, "disabled", _busy);
			builder.AddContent(29, "Skip setup - I'll do it later");
			builder.CloseElement();
			builder.CloseElement();
		}

		// Loading wins over a fatal error, and a fatal error wins over the step content, so a
		// stale _state from an earlier load is not shown during a retry.
		if (_loading)
		{
			builder.AddMarkupContent(30, "<div class=\"center-pad\"><div class=\"spinner dark\"></div></div>");
		}
		else if (_fatal is not null)
		{
			builder.OpenComponent<States>(31);
			builder.AddComponentParameter(32, "Mode", "error");
			builder.AddComponentParameter(33, "Title", "Couldn't load setup");
			builder.AddComponentParameter(34, "Message", _fatal);
			// Retry calls LoadAsync again, which resets _loading, _fatal and _message before
			// fetching.
			builder.AddComponentParameter(35, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
			builder.CloseComponent();
		}
		else if (_state is not null)
		{
			if (!string.IsNullOrEmpty(_message))
			{
				builder.OpenElement(36, "div");
				builder.AddAttribute(37, "class", "banner err mb");
				builder.OpenElement(38, "span");
				builder.AddContent(39, _message);
				builder.CloseElement();
				builder.CloseElement();
			}

			builder.OpenRegion(40);
			// Any _step other than 1, 2 or 3 renders the finish step.
			if (_step == 1) RenderProfileStep(builder);
			else if (_step == 2) RenderMethodStep(builder);
			else if (_step == 3) RenderReviewStep(builder, _state);
			else RenderFinishStep(builder, _state);
			builder.CloseRegion();
		}

		builder.CloseElement();
		builder.CloseElement();
	}

	private void RenderProfileStep(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<h2 style=\"font-size:19px\">Tell us about your business</h2>");
		builder.AddMarkupContent(1, "<p class=\"muted small mb\">We use this to prepare the right accounts and defaults.</p>");

		builder.OpenRegion(2);
		RenderSelectField(builder, "Business type", "Select business type…", _entityType, v => _entityType = v, _lookups.EntityTypes);
		builder.CloseRegion();

		builder.OpenRegion(3);
		RenderSelectField(builder, "Industry", "Select industry…", _industry, v => _industry = v, _lookups.Industries);
		builder.CloseRegion();

		builder.OpenRegion(4);
		RenderSelectField(builder, "MSME category", "Select…", _msme, v => _msme = v, _lookups.MsmeCategories);
		builder.CloseRegion();

		// The Udyam field only appears for these three categories; _udyam keeps its value if the
		// category changes, and SaveProfileAsync sends it whenever it is not blank.
		if (_msme is "Micro" or "Small" or "Medium")
		{
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "field");
			builder.AddMarkupContent(7, "<label>Udyam number <span class=\"muted\">(optional)</span></label>");
			builder.OpenElement(8, "input");
			builder.AddAttribute(9, "class", "input");
			builder.AddAttribute(10, "placeholder", "UDYAM-MH-01-0012345");
			builder.AddAttribute(11, "autocapitalize", "characters");
			builder.AddAttribute(12, "disabled", _busy);
			builder.AddAttribute(13, "value", BindConverter.FormatValue(_udyam));
			// The binder writes _udyam on the change event, when the input commits, not on each
			// keystroke.
			builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, v => _udyam = v, _udyam!));
			// Marks value as updated by this onchange handler, so the renderer keeps the field in
			// step with _udyam after the binder writes it.
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.OpenElement(15, "button");
		builder.AddAttribute(16, "class", "btn btn-primary btn-block");
		builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveProfileAsync));
		builder.AddAttribute(18, "disabled", _busy);
		builder.AddContent(19, _busy ? "Saving…" : "Continue");
		builder.CloseElement();

		builder.OpenElement(20, "button");
		builder.AddAttribute(21, "class", "btn btn-ghost btn-block mt");
		// Moves on locally without saving, so the server profile stays as it was.
		builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _step = 2));
		builder.AddAttribute(23, "disabled", _busy);
		builder.AddContent(24, "Skip for now");
		builder.CloseElement();
	}

	/// <summary>
	/// Shared markup for the optional profile selects; the caller's setter decides which field a
	/// change writes to. The label goes into raw markup unescaped, and every caller passes a fixed
	/// string.
	/// </summary>
	private void RenderSelectField(RenderTreeBuilder builder, string label, string placeholder,
		string? value, Action<string?> setter, IEnumerable<ProfileOption> options)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "field");
		builder.AddMarkupContent(2, $"<label>{label} <span class=\"muted\">(optional)</span></label>");
		builder.OpenElement(3, "select");
		builder.AddAttribute(4, "class", "input");
		builder.AddAttribute(5, "disabled", _busy);
		builder.AddAttribute(6, "value", BindConverter.FormatValue(value));
		builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, setter, value!));
		builder.SetUpdatesAttributeName("value");
		builder.OpenElement(8, "option");
		// A value attribute with no text gives the placeholder option an empty value, so choosing
		// it sets the field back to an empty string.
		builder.AddAttribute(9, "value");
		builder.AddContent(10, placeholder);
		builder.CloseElement();
		foreach (var option in options)
		{
			builder.OpenElement(11, "option");
			builder.AddAttribute(12, "value", option.Code);
			builder.AddContent(13, option.Name);
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
	}

	private void RenderMethodStep(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<h2 style=\"font-size:19px\">How would you like to set up?</h2>");
		builder.AddMarkupContent(1, "<p class=\"muted small mb\">You can add more data later with the other options.</p>");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "card list mb");
		// These codes are sent as-is by SelectMethodAsync and compared with SetupMethod in the
		// review, install and load logic, so they must stay "Template", "Import" and "Api".
		builder.AddContent(4, MethodRow("Template", "Start from a ready template", "Accounts, ledgers and posting rules prepared for you. Fastest.", true));
		builder.AddContent(5, MethodRow("Import", "Import my existing data", "Upload ledgers, parties, items and balances.", false));
		builder.AddContent(6, MethodRow("Api", "Connect through API", "Push data from another system as JSON.", false));
		// The AI row is static markup with no click handler.
		builder.AddMarkupContent(7, "<div class=\"list-item\" style=\"cursor:default;opacity:.55\"><span class=\"li-body\"><span class=\"li-title\" style=\"display:block\">Set up with AI <span class=\"badge\">Coming soon</span></span></span></div>");
		builder.CloseElement();

		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "row between");

		builder.OpenElement(10, "button");
		builder.AddAttribute(11, "class", "btn btn-ghost");
		builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _step = 1));
		builder.AddAttribute(13, "disabled", _busy);
		builder.AddContent(14, "Back");
		builder.CloseElement();

		builder.OpenElement(15, "button");
		builder.AddAttribute(16, "class", "btn btn-ghost");
		// Installs core setup directly and jumps to the finish step without recording a method.
		builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SkipMethodAsync));
		builder.AddAttribute(18, "disabled", _busy);
		builder.AddContent(19, "Skip - basics only");
		builder.CloseElement();

		builder.OpenElement(20, "button");
		builder.AddAttribute(21, "class", "btn btn-primary");
		builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectMethodAsync));
		// Continue stays disabled until a row has been clicked or a method came back from the
		// server through Apply.
		builder.AddAttribute(23, "disabled", _busy || string.IsNullOrEmpty(_method));
		builder.AddContent(24, _busy ? "Please wait…" : "Continue");
		builder.CloseElement();

		builder.CloseElement();
	}

	private void RenderReviewStep(RenderTreeBuilder builder, SetupWizardState state)
	{
		builder.OpenElement(0, "h2");
		builder.AddAttribute(1, "style", "font-size:19px");
		// IsCoreProvisioned switches the heading, the subtitle and the ticks on each section
		// between preview wording and installed wording.
		builder.AddContent(2, state.IsCoreProvisioned ? "Package installed" : "Review what will be installed");
		builder.CloseElement();

		builder.OpenElement(3, "p");
		builder.AddAttribute(4, "class", "muted small mb");
		builder.AddContent(5, state.IsCoreProvisioned ? "Core accounting setup is ready." : "Nothing is created until you confirm.");
		builder.CloseElement();

		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "card list mb");
		// These sections come from the wizard state itself, separate from the template preview
		// shown below them.
		foreach (var section in state.PackagePreview)
		{
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "list-item");
			builder.AddAttribute(10, "style", "cursor:default;align-items:flex-start");
			builder.OpenElement(11, "span");
			builder.AddAttribute(12, "class", "li-body");
			builder.OpenElement(13, "span");
			builder.AddAttribute(14, "class", "li-title");
			builder.AddAttribute(15, "style", "display:block");
			builder.AddContent(16, $"{section.Title} {(state.IsCoreProvisioned ? "✓" : "")}");
			builder.CloseElement();
			builder.OpenElement(17, "span");
			builder.AddAttribute(18, "class", "li-sub");
			builder.AddAttribute(19, "style", "display:block;white-space:normal");
			builder.AddContent(20, string.Join(" · ", section.Items));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();

		if (state.SetupMethod == "Template")
		{
			builder.AddMarkupContent(21, "<h3 style=\"font-size:16px;margin:4px 0\">Your business package</h3>");
			if (_tplLoading)
			{
				builder.AddMarkupContent(22, "<p class=\"muted small mb\">Preparing your package…</p>");
			}
			else if (_tpl is not { HasTemplates: true })
			{
				builder.AddMarkupContent(23, "<p class=\"muted small mb\">No industry package is available for your business yet. Core setup will be installed.</p>");
			}
			else
			{
				builder.OpenRegion(24);
				RenderTemplatePackage(builder, _tpl, state);
				builder.CloseRegion();
			}
		}

		// The Import and Api hints appear only after core setup is in place.
		if (state.IsCoreProvisioned && state.SetupMethod == "Import")
		{
			builder.AddMarkupContent(25, "<div class=\"banner mb\"><span>Next: import your data from Company Setup, then come back to finish.</span></div>");
			builder.AddMarkupContent(26, "<a class=\"btn btn-secondary btn-block mb\" href=\"/setup\">Open import screens</a>");
		}
		else if (state.IsCoreProvisioned && state.SetupMethod == "Api")
		{
			builder.AddMarkupContent(27, "<div class=\"banner mb\"><span>Next: connect your system using the API integration guide on the web app (Company Setup &rarr; API).</span></div>");
		}

		builder.OpenElement(28, "div");
		builder.AddAttribute(29, "class", "row between");

		builder.OpenElement(30, "button");
		builder.AddAttribute(31, "class", "btn btn-ghost");
		builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _step = 2));
		builder.AddAttribute(33, "disabled", _busy);
		builder.AddContent(34, "Back");
		builder.CloseElement();

		// With Template, templates available and none applied, Install stays visible even after
		// core setup; with Import and core provisioned, Continue shows instead.
		if (!PackageInstalled)
		{
			builder.OpenElement(35, "button");
			builder.AddAttribute(36, "class", "btn btn-ghost");
			builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SkipMethodAsync));
			builder.AddAttribute(38, "disabled", _busy);
			builder.AddContent(39, "Skip - basics only");
			builder.CloseElement();

			builder.OpenElement(40, "button");
			builder.AddAttribute(41, "class", "btn btn-primary");
			builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InstallAsync));
			// Also disabled while the preview loads, so InstallAsync chooses between template and
			// core from a finished preview.
			builder.AddAttribute(43, "disabled", _busy || _tplLoading);
			builder.AddContent(44, _busy ? "Installing…" : "Install package");
			builder.CloseElement();
		}
		else
		{
			builder.OpenElement(45, "button");
			builder.AddAttribute(46, "class", "btn btn-primary");
			// Moves to the finish step locally; no server call is made here.
			builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _step = 4));
			builder.AddContent(48, "Continue");
			builder.CloseElement();
		}

		builder.CloseElement();
	}

	private void RenderTemplatePackage(RenderTreeBuilder builder, TemplatePreviewResponse tpl, SetupWizardState state)
	{
		builder.OpenElement(0, "p");
		builder.AddAttribute(1, "class", "muted small mb");
		// Template names are joined with " + ", followed by the new-item count and, only when
		// positive, the count that already exists.
		builder.AddContent(2, string.Join(" + ", tpl.Templates.Select(t => t.Name)));
		builder.AddContent(3, $" · {tpl.NewCount} new items");
		builder.AddContent(4, tpl.ExistsCount > 0 ? $" · {tpl.ExistsCount} already exist" : "");
		builder.CloseElement();

		// The banner needs both a server-confirmed install and counts from this visit's install.
		if (state.IsTemplateApplied && _lastResult is not null)
		{
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "banner mb");
			builder.OpenElement(7, "span");
			builder.AddContent(8, $"Installed: {_lastResult.TotalCreated} items added, {_lastResult.TotalSkipped} skipped.");
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "card list mb");
		foreach (var section in tpl.Sections)
		{
			builder.OpenElement(11, "div");
			builder.AddAttribute(12, "class", "list-item");
			builder.AddAttribute(13, "style", "cursor:default;align-items:flex-start");
			builder.OpenElement(14, "span");
			builder.AddAttribute(15, "class", "li-body");
			builder.OpenElement(16, "span");
			builder.AddAttribute(17, "class", "li-title");
			builder.AddAttribute(18, "style", "display:block");
			builder.AddContent(19, section.Title);
			builder.AddContent(20, " ");
			builder.OpenElement(21, "span");
			builder.AddAttribute(22, "class", "muted small");
			builder.AddContent(23, $"({section.Items.Count})");
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenElement(24, "span");
			builder.AddAttribute(25, "class", "li-sub");
			builder.AddAttribute(26, "style", "display:block;white-space:normal");
			// At most eight item names are listed; a section with 11 items shows eight names
			// followed by " +3 more".
			builder.AddContent(27, string.Join(" · ", section.Items.Take(8).Select(i => i.Name)));
			builder.AddContent(28, section.Items.Count > 8 ? $" +{section.Items.Count - 8} more" : "");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();

		// Each server note is shown as its own warning banner.
		foreach (var note in tpl.Notes)
		{
			builder.OpenElement(29, "div");
			builder.AddAttribute(30, "class", "banner warn mb");
			builder.OpenElement(31, "span");
			builder.AddContent(32, note);
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.AddMarkupContent(33, "<p class=\"muted small mb\">Want to leave something out? Use the web app to pick items one by one.</p>");
	}

	private void RenderFinishStep(RenderTreeBuilder builder, SetupWizardState state)
	{
		builder.AddMarkupContent(0, "<h2 style=\"font-size:19px\">You're almost there</h2>");

		builder.OpenElement(1, "p");
		builder.AddAttribute(2, "class", "muted small mb");
		builder.AddContent(3, $"Here is what is ready for {state.CompanyName}.");
		builder.CloseElement();

		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "card list mb");
		// A null Provisioning renders an empty list rather than failing.
		foreach (var step in state.Provisioning?.Steps ?? [])
		{
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "list-item");
			builder.AddAttribute(8, "style", "cursor:default");
			builder.OpenElement(9, "span");
			// Completed steps get the ok style, pending required steps get warn, and pending
			// optional steps get neither.
			builder.AddAttribute(10, "class", "avatar " + (step.IsCompleted ? "ok" : step.IsRequired ? "warn" : ""));
			builder.OpenComponent<Icon>(11);
			builder.AddComponentParameter(12, "Name", step.IsCompleted ? "check" : "clock");
			builder.CloseComponent();
			builder.CloseElement();
			builder.OpenElement(13, "span");
			builder.AddAttribute(14, "class", "li-body");
			builder.OpenElement(15, "span");
			builder.AddAttribute(16, "class", "li-title");
			builder.AddAttribute(17, "style", "display:block");
			builder.AddContent(18, step.StepName);
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenElement(19, "span");
			builder.AddAttribute(20, "class", "muted small");
			builder.AddContent(21, step.GeneratedCount);
			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();

		builder.OpenElement(22, "div");
		builder.AddAttribute(23, "class", "row between");

		builder.OpenElement(24, "button");
		builder.AddAttribute(25, "class", "btn btn-ghost");
		builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _step = 3));
		builder.AddAttribute(27, "disabled", _busy);
		builder.AddContent(28, "Back");
		builder.CloseElement();

		builder.OpenElement(29, "button");
		builder.AddAttribute(30, "class", "btn btn-primary");
		// Finish setup goes through CompleteAsync, which only leaves the page if the server
		// confirms completion.
		builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CompleteAsync));
		builder.AddAttribute(32, "disabled", _busy);
		builder.AddContent(33, _busy ? "Finishing…" : "Finish setup");
		builder.CloseElement();

		builder.CloseElement();
	}

	/// <summary>
	/// Each row captures its own code; a click only sets _method locally, and nothing is sent until
	/// Continue runs SelectMethodAsync.
	/// </summary>
	RenderFragment MethodRow(string code, string title, string desc, bool recommended) => builder =>
	{
		builder.OpenElement(0, "button");
		builder.AddAttribute(1, "class", "list-item");
		builder.AddAttribute(2, "disabled", _busy);
		builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _method = code));
		builder.OpenElement(4, "span");
		builder.AddAttribute(5, "class", "li-body");
		builder.OpenElement(6, "span");
		builder.AddAttribute(7, "class", "li-title");
		builder.AddAttribute(8, "style", "display:block");
		builder.AddContent(9, title);
		if (recommended)
			builder.AddMarkupContent(10, "<span class=\"badge ok\">Recommended</span>");
		builder.CloseElement();
		builder.OpenElement(11, "span");
		builder.AddAttribute(12, "class", "li-sub");
		builder.AddAttribute(13, "style", "display:block;white-space:normal");
		builder.AddContent(14, desc);
		builder.CloseElement();
		builder.CloseElement();
		builder.OpenElement(15, "span");
		// The selected row shows a check in an ok-styled avatar, and the other rows show a
		// chevron.
		builder.AddAttribute(16, "class", "avatar " + (_method == code ? "ok" : ""));
		builder.OpenComponent<Icon>(17);
		builder.AddComponentParameter(18, "Name", _method == code ? "check" : "chevron-right");
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	};

	protected override async Task OnInitializedAsync()
	{
		// The session is only initialized when none exists yet; the && short-circuits, so a
		// present session skips InitializeAsync.
		if (Auth.Session is null && await Auth.InitializeAsync() == StartupRoute.Login)
		{
			// replace: true keeps the wizard out of history, so Back does not return to a page
			// that would redirect again.
			Nav.NavigateTo("/login", replace: true);
			return;
		}

		// A user with no company is sent to the company page first, before the permission check.
		if (!Auth.HasCompany)
		{
			Nav.NavigateTo("/company", replace: true);
			return;
		}

		// Only a user who may add companies runs setup; others go to the picker.
		if (!Auth.CanAddCompany)
		{
			Nav.NavigateTo("/company?switch=1", replace: true);
			return;
		}

		await LoadAsync();
	}

	private async Task LoadAsync()
	{
		_loading = true;
		_fatal = null;
		_message = null;

		// The two fetches run one after the other, and a failure of either makes the load fatal.
		var lookups = await Wizard.GetLookupsAsync();
		var state = await Wizard.GetStateAsync();
		_loading = false;

		if (!lookups.Success || lookups.Data is null || !state.Success || state.Data is null)
		{
			// The text shown comes from the state result only, with a connection hint when it is
			// blank.
			_fatal = string.IsNullOrWhiteSpace(state.Message)
				? "Please check your connection and retry."
				: state.Message;
			return;
		}

		_lookups = lookups.Data;
		Apply(state.Data);

		// Onboarding already finished: the signed-in user belongs in the app, not here.
		if (_state!.IsCompleted)
		{
			// replace: true here too, so Back from home does not land on the wizard again.
			Nav.NavigateTo("/home", replace: true);
			return;
		}

		// Land on the server's current step; a returning user who stopped at
		// the method screen goes back there rather than re-running the profile.
		_step = !_state.IsProfileComplete ? 1
			: _state.SetupMethod is null ? 2
			: PackageInstalled ? 4
			: 3;

		// Arriving at the preview step directly still needs the package details.
		if (_step == 3)
			await LoadTemplatePreviewAsync();
	}

	/// <summary>Sync the form fields from the server state they were loaded from.</summary>
	private void Apply(SetupWizardState s)
	{
		// Non-null server values replace the form fields, and null ones keep what the form already
		// holds; if IndustryCode comes back null, a locally chosen industry stays selected.
		_state = s;
		_entityType = s.EntityType ?? _entityType;
		_industry = s.IndustryCode ?? _industry;
		_msme = s.MsmeCategory ?? _msme;
		_udyam = s.UdyamNumber ?? _udyam;

		// Don't clobber a method the user has already picked on this visit.
		if (_method is null)
			_method = s.SetupMethod;
	}

	/// <summary>
	/// Runs a wizard call, guards against double-submit, and applies the
	/// returned state.
	/// </summary>
	private async Task<bool> RunAsync(Func<Task<ApiResult<SetupWizardState>>> call)
	{
		// Returns false while another call is running, so callers treat the click as a failure and
		// do not change the step.
		if (_busy) return false;
		_busy = true;
		_message = null;
		try
		{
			var r = await call();
			if (!r.Success || r.Data is null)
			{
				_message = string.IsNullOrWhiteSpace(r.Message) ? "That did not work. Please try again." : r.Message;
				return false;
			}
			Apply(r.Data);
			return true;
		}
		finally
		{
			// The finally clears _busy even when the call throws; the exception still reaches the
			// caller.
			_busy = false;
		}
	}

	private async Task SaveProfileAsync()
	{
		// Nothing filled in is not an error - the profile is optional, so just move on.
		if (string.IsNullOrEmpty(_entityType)
			&& string.IsNullOrEmpty(_industry)
			&& string.IsNullOrEmpty(_msme))
		{
			_step = 2;
			return;
		}

		// Empty selections are sent as null and the Udyam number is trimmed, so "  UDYAM-X " is
		// sent as "UDYAM-X".
		var ok = await RunAsync(() => Wizard.SaveProfileAsync(new CompanyProfileRequest
		{
			EntityType = string.IsNullOrEmpty(_entityType) ? null : _entityType,
			IndustryCode = string.IsNullOrEmpty(_industry) ? null : _industry,
			MsmeCategory = string.IsNullOrEmpty(_msme) ? null : _msme,
			UdyamNumber = string.IsNullOrWhiteSpace(_udyam) ? null : _udyam.Trim(),
		}));
		// The step only advances on success; a failure stays on step 1 with the message banner.
		if (ok) _step = 2;
	}

	/// <summary>Skip the method choice: install core accounting only and go
	/// to the last step.</summary>
	private async Task SkipMethodAsync()
	{
		// Skipping goes straight to step 4 after a successful core install; on failure the user
		// stays on the current step.
		var ok = await RunAsync(() => Wizard.ApplyCoreAsync());
		if (ok) _step = 4;
	}

	/// <summary>Record the chosen method; provisioning does not start until the
	/// user confirms on the preview screen.</summary>
	private async Task SelectMethodAsync()
	{
		// Continue is disabled without a method, and this guard covers any call that still gets
		// through.
		if (string.IsNullOrEmpty(_method)) return;
		var ok = await RunAsync(() => Wizard.SelectMethodAsync(_method));
		if (ok)
		{
			_step = 3;
			// The step changes before the preview fetch, so the review screen renders with its
			// preparing message while the fetch runs.
			await LoadTemplatePreviewAsync();
		}
	}

	/// <summary>Install core accounting setup.</summary>
	private Task ApplyCoreAsync() => RunAsync(() => Wizard.ApplyCoreAsync());

	private async Task CompleteAsync()
	{
		// A successful call that does not report IsCompleted keeps the user on the finish step
		// with refreshed state.
		var ok = await RunAsync(() => Wizard.CompleteAsync());
		if (ok && _state is { IsCompleted: true })
			Nav.NavigateTo("/home", replace: true);
	}

	/// <summary>Skip ends onboarding from any step and, like completion, releases
	/// the user into the app.</summary>
	private async Task SkipAllAsync()
	{
		// Skipping works from any step before finish, and navigation happens only when the
		// returned state reports onboarding as completed.
		var ok = await RunAsync(() => Wizard.SkipAsync());
		if (ok && _state is { IsCompleted: true })
			Nav.NavigateTo("/home", replace: true);
	}

	/// <summary>Opens the company picker in switch mode.</summary>
	private void SwitchCompany() => Nav.NavigateTo("/company?switch=1", replace: false);
}
