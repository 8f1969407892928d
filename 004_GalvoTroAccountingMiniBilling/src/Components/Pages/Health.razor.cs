/*
 * Shows the latest integrity check as a list of rated items next to a feed of recent automatic
 * activity, and lets the user rerun the check or create a support file. Run loads the data once on
 * initialisation and again from the button: it asks HealthService to run the checks, then fetches
 * activity. Check rows are read straight from Service.Last on every render, while activity is
 * copied into a field. The _busy flag, shared by Run and the render tree, disables the check
 * button while a run is in progress, and service exceptions become error toasts.
 */
namespace GalvoTro.Accounting.MiniBilling.Components.Pages
{
using System.Collections.Generic;
using System.Threading.Tasks;
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

/// <summary>Plain-language state of the data, database and file integrity.</summary>
[Route("/health")]
public class Health : ComponentBase
{
    /// <summary>
    /// Starts empty, so the first render lists no activity and shows the "Nothing needed fixing"
    /// note; only a successful run replaces it.
    /// </summary>
    private List<ActivityLog> _activity = [];

    /// <summary>
    /// Stays true from the start of Run to its finally block, so a failed run also re-enables the
    /// button. Blazor re-renders at the handler's first await and again when it completes, so
    /// "Checking…" shows in between.
    /// </summary>
    private bool _busy;

    /// <summary>Integrity checks and repairs.</summary>
    [Inject]
    private HealthService Service { get; set; } = default!;

    /// <summary>Platform probe, used to write the support bundle to the PDF folder.</summary>
    [Inject]
    private IPlatformProbe Platform { get; set; } = default!;

    /// <summary>Toasts.</summary>
    [Inject]
    private UiState Ui { get; set; } = default!;

    /// <summary>Badge colour for a state.</summary>
    private static string Tone(HealthState s) => s switch
    {
        HealthState.Good => "good",
        HealthState.Fixed => "good",
        HealthState.Attention => "warn",
        _ => "bad"
    };

    /// <summary>Badge label for a state.</summary>
    private static string Label(HealthState s) => s switch
    {
        HealthState.Good => "Good",
        HealthState.Fixed => "Fixed by app",
        HealthState.Attention => "Needs you",
        _ => "Urgent"
    };

    /// <inheritdoc />
    protected override Task OnInitializedAsync() => this.Run();

    /// <summary>
    /// Activity is fetched only after RunAsync finishes. If either call throws, the previous
    /// activity list stays on screen and the message goes to a toast.
    /// </summary>
    private async Task Run()
    {
        this._busy = true;
        try
        {
            await this.Service.RunAsync();
            this._activity = await this.Service.ActivityAsync(15);
        }
        catch (System.Exception e)
        {
            this.Ui.Error(e.Message);
        }
        finally
        {
            this._busy = false;
        }
    }

    private async Task Bundle()
    {
        try
        {
            // The result of SupportBundleAsync, built for the platform's default PDF folder and
            // the app version, goes straight to AppPlatform.RevealAsync. The success toast appears
            // only when both calls complete.
            await AppPlatform.RevealAsync(await this.Service.SupportBundleAsync(
                this.Platform.DefaultPdfFolder, AppPlatform.Version));
            this.Ui.Show("Support file created. Send it to support.");
        }
        catch (System.Exception e)
        {
            this.Ui.Error(e.Message);
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are literals fixed to each source position so the renderer can match
        // frames between renders; frames inside a loop reuse the same numbers on every pass.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toolbar");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "muted");
        // While no check result exists, Service.Last is null and the caption reads "Checking…";
        // afterwards it shows the check time as 24-hour hours and minutes, e.g. 14:05.
        builder.AddContent(4, this.Service.Last is { } last
            ? $"Last checked {last.At:HH:mm}. The app also checks by itself every few hours."
            : "Checking…");
        builder.CloseElement();
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "right");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "type", "button");
        builder.AddAttribute(10, "class", "btn");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.Bundle));
        builder.OpenComponent<Icon>(12);
        builder.AddComponentParameter(13, "Name", "download");
        builder.CloseComponent();
        builder.AddContent(14, "Support file");
        builder.CloseElement();
        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "type", "button");
        builder.AddAttribute(18, "class", "btn primary");
        builder.AddAttribute(19, "disabled", this._busy);
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.Run));
        builder.OpenComponent<Icon>(21);
        builder.AddComponentParameter(22, "Name", "refresh");
        builder.CloseComponent();
        builder.AddContent(23, this._busy ? "Checking…" : "Check now");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "split");
        builder.OpenElement(27, "section");
        builder.AddAttribute(28, "class", "card grow");
        // With no result yet, an empty array keeps the loop valid and the card renders with no
        // rows.
        foreach (HealthItem item in this.Service.Last?.Items ?? System.Array.Empty<HealthItem>())
        {
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "list-row");
            builder.OpenElement(31, "span");
            // Tone maps Good and Fixed to "good", Attention to "warn" and every other state to
            // "bad". The same tone colours this dot and the badge below, so the two always agree.
            builder.AddAttribute(32, "class", "dot " + Tone(item.State));
            builder.OpenComponent<Icon>(33);
            builder.AddComponentParameter(34, "Name",
                item.State is HealthState.Good or HealthState.Fixed ? "check" : "alert");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "grow");
            builder.OpenElement(38, "b");
            builder.AddContent(39, item.Name);
            builder.CloseElement();
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "small muted");
            builder.AddContent(42, item.Detail);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(44, "span");
            builder.AddAttribute(45, "class", "badge " + Tone(item.State));
            builder.AddContent(46, Label(item.State));
            builder.CloseElement();
            // A row offers an action link only when the item carries a Link, with Action as its
            // text.
            if (item.Link != null)
            {
                builder.OpenElement(47, "a");
                builder.AddAttribute(48, "class", "btn sm");
                builder.AddAttribute(49, "href", item.Link);
                builder.AddContent(50, item.Action);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(52, "section");
        builder.AddAttribute(53, "class", "card aside");
        builder.AddMarkupContent(54, "<div class=\"card-head\"><h3>What the app did</h3></div>");
        foreach (ActivityLog entry in this._activity)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "list-row");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "grow");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "small");
            builder.OpenElement(61, "b");
            builder.AddContent(62, entry.Area);
            builder.CloseElement();
            builder.AddMarkupContent(63, " · ");
            // The time is converted to local time, then formatted as day, short month name and
            // 24-hour time.
            builder.AddContent(64, entry.At.ToLocalTime().ToString("dd MMM, HH:mm"));
            builder.CloseElement();
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "small muted");
            builder.AddContent(67, entry.Message);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(69, "span");
            // Level is compared exactly and case-sensitively: "Fixed" gives a green badge, "Info"
            // an unstyled one, and any other text, including "fixed" in lower case, a red one.
            builder.AddAttribute(70, "class", "badge " + (entry.Level == "Fixed" ? "good" : entry.Level == "Info" ? "" : "bad"));
            builder.AddContent(71, entry.Level);
            builder.CloseElement();
            builder.CloseElement();
        }

        // This also shows when a failed first run left the list empty, because the test is only on
        // the list count.
        if (this._activity.Count == 0)
        {
            builder.AddMarkupContent(72, "<p class=\"small muted\">Nothing needed fixing.</p>");
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(74, "<p class=\"small muted\">The support file has these results and the app's logs. It does not include your database, bills or customers.</p>");
    }
}
}
