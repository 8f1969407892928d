/*
 * Renders the reports hub: it filters the report catalog by the user's access rights, a free-text
 * search and an optional financial/BI group, then lists the matching reports under the catalog's
 * group headings. Each listed report navigates to "/reports/" plus its key. The search box and
 * group chips only change the private _search and _group fields. Blazor re-renders after each
 * event callback, and that re-render re-evaluates Visible. The group can also be preset from the
 * "group" query string.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Reports;

using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

[Route("/reports")]
public class ReportsHub : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private AccessService Access { get; set; } = null!;
    [Inject] private ReportCatalog Catalog { get; set; } = null!;

    /// <summary>
    /// Read from the "group" query string value, but it is only copied into _group when it is
    /// exactly "bi" or "fin".
    /// </summary>
    [SupplyParameterFromQuery(Name = "group")] public string? GroupQ { get; set; }

    private string _search = "";
    /// <summary>
    /// An empty string means all groups, "fin" means non-BI reports only and "bi" means BI reports
    /// only.
    /// </summary>
    private string _group = "";

    /// <summary>
    /// A missing or unrecognised query value leaves _group as it was, so it does not reset the
    /// filter to all.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (GroupQ is "bi" or "fin")
            _group = GroupQ;
    }

    /// <summary>
    /// Re-evaluated each time it is read: once per catalog group and once more for the empty-state
    /// check. A report passes only if all three tests hold. The user must have "reports-bi" access
    /// for BI reports or "reports" access otherwise. The search must be blank or be found
    /// case-insensitively in the title or description, and a null description counts as no match.
    /// The report must also fit the group filter. For example, with search "gst" and group "fin", a
    /// non-BI report with "GST" in its title passes if "reports" access is granted, while any BI
    /// report fails.
    /// </summary>
    private IEnumerable<ReportDef> Visible => Catalog.All.Where(r =>
        Access.Can(r.IsBi ? "reports-bi" : "reports")
        && (string.IsNullOrWhiteSpace(_search)
            || r.Title.Contains(_search, StringComparison.OrdinalIgnoreCase)
            || (r.Description?.Contains(_search, StringComparison.OrdinalIgnoreCase) ?? false))
        && (_group == "" || (_group == "bi" ? r.IsBi : !r.IsBi)));

    /// <summary>
    /// Sequence numbers are literal and tied to each source position so Blazor's diff can match
    /// frames across renders, and they stay fixed even inside the loops below.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Reports")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        builder.AddComponentParameter(7, "Title", "Reports");
        builder.AddComponentParameter(8, "Subtitle", "Financial, GST, stock and BI analytics");
        builder.AddComponentParameter(9, "ShowBack", false);
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\r\n\r\n    ");

        // Search box
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "input-wrap mb");
        builder.OpenComponent<Icon>(13);
        builder.AddComponentParameter(14, "Name", "search");
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\r\n        ");
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "class", "input");
        builder.AddAttribute(18, "placeholder", "Search reports…");
        builder.AddAttribute(19, "value", BindConverter.FormatValue(_search));
        // Each keystroke writes the input's text into _search, and the following re-render
        // refilters the list. SetUpdatesAttributeName tells the renderer that this event keeps the
        // "value" attribute in step, so the text being typed is not overwritten.
        builder.AddAttribute(20, "oninput", EventCallback.Factory.CreateBinder(this, (string? value) => _search = value!, _search));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // Group chips
        if (string.IsNullOrWhiteSpace(_search))
        {
            // Chips appear only while the search is blank, but _group keeps filtering inside
            // Visible even while they are hidden.
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "chips");

            builder.OpenElement(23, "button");
            // The class gets a trailing space when the chip is inactive, so the "active" class
            // marks only the current group.
            builder.AddAttribute(24, "class", "chip " + (_group == "" ? "active" : ""));
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _group = ""));
            builder.AddContent(26, "All");
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n            ");

            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "class", "chip " + (_group == "fin" ? "active" : ""));
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _group = "fin"));
            builder.AddContent(31, "Financial");
            builder.CloseElement();
            builder.AddMarkupContent(32, "\r\n            ");

            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "class", "chip " + (_group == "bi" ? "active" : ""));
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _group = "bi"));
            builder.AddContent(36, "BI analytics");
            builder.CloseElement();

            builder.CloseElement();
        }

        // Insights data entry
        if (string.IsNullOrWhiteSpace(_search) && _group != "fin" && Access.Can("reports-bi"))
        {
            // This entry shows only when the search is blank, the financial group is not selected
            // and the user has "reports-bi" access.
            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "class", "card pad row mb");
            builder.AddAttribute(39, "style", "width:100%;text-align:left;cursor:pointer;color:inherit;gap:10px");
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/reports/insights-data")));
            builder.OpenElement(41, "span");
            builder.AddAttribute(42, "class", "avatar info");
            builder.OpenComponent<Icon>(43);
            builder.AddComponentParameter(44, "Name", "download");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(45, "\r\n            ");
            builder.AddMarkupContent(46, "<span class=\"li-body\"><span class=\"li-title\" style=\"display:block\">Insights data</span>\r\n                <span class=\"li-sub\" style=\"display:block;white-space:normal\">Refresh from the books, upload older data and see history</span></span>\r\n            ");
            builder.OpenComponent<Icon>(47);
            builder.AddComponentParameter(48, "Name", "chevron-right");
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Reports by group
        foreach (var g in ReportCatalog.Groups)
        {
            // ToList gives a single evaluation for both the count and the rows. A group with no
            // visible reports gets no heading at all.
            var items = Visible.Where(r => r.Group == g).ToList();
            if (items.Count == 0)
                continue;

            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "section-title");
            builder.OpenElement(51, "span");
            builder.AddContent(52, g);
            builder.CloseElement();
            builder.OpenElement(53, "span");
            // The count shown beside each heading is the number of reports visible after
            // filtering, not the group's total.
            builder.AddContent(54, items.Count);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(55, "\r\n        ");

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "card list");
            foreach (var r in items)
            {
                builder.OpenElement(58, "button");
                builder.AddAttribute(59, "class", "list-item");
                // C# gives each foreach iteration its own r, so every button's lambda navigates
                // with that row's key.
                builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/reports/" + r.Key)));

                builder.OpenElement(61, "span");
                // BI reports get the extra "info" avatar class, which matches the styling of the
                // Insights data entry.
                builder.AddAttribute(62, "class", "avatar " + (r.IsBi ? "info" : ""));
                builder.OpenComponent<Icon>(63);
                builder.AddComponentParameter(64, "Name", r.Icon);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(65, "\r\n                    ");

                builder.OpenElement(66, "span");
                builder.AddAttribute(67, "class", "li-body");
                builder.OpenElement(68, "span");
                builder.AddAttribute(69, "class", "li-title");
                builder.AddContent(70, r.Title);
                builder.CloseElement();
                // The subtitle span is left out entirely when the description is null or empty.
                if (!string.IsNullOrEmpty(r.Description))
                {
                    builder.OpenElement(71, "span");
                    builder.AddAttribute(72, "class", "li-sub");
                    builder.AddAttribute(73, "style", "display:block");
                    builder.AddContent(74, r.Description);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(75, "\r\n                    ");

                builder.OpenComponent<Icon>(76);
                builder.AddComponentParameter(77, "Name", "chevron-right");
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // Visible is evaluated again here, and the empty state shows when no report passes the
        // access, search and group tests.
        if (!Visible.Any())
        {
            builder.OpenComponent<States>(78);
            builder.AddComponentParameter(79, "Title", "No reports match");
            builder.AddComponentParameter(80, "IconName", "search");
            builder.CloseComponent();
        }

        // Closes the page div opened at the top of the render.
        builder.CloseElement();
    }
}
