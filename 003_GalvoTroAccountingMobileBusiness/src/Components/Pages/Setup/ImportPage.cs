/*
 * Runs a four-step import wizard for one import kind, chosen by the route segment. The picked CSV
 * or .xlsx file is parsed into sheets of string rows. The first row of the chosen sheet is read as
 * headers and auto-matched to the kind's fields, and the user can then change the field-to-column
 * map. BuildRequest turns each non-blank data row into keyed values, and that request goes to the
 * server twice: first as a dry run whose result drives the review step, then for real. The event
 * handlers change the shared state (_step, _busy, _error, _sheet, _map, _result), and
 * BuildRenderTree reads it to choose what to draw.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Setup
{
    using System.Globalization;
    using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
    using GalvoTro.Accounting.Mobile.BusinessApp.Models;
    using GalvoTro.Accounting.Mobile.BusinessApp.Services;
    using GalvoTro.Accounting.Model.DTOs.CompanySetup;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;

    /// <summary>
    /// File import for one master kind: Upload → map columns → Preview → Import, and the result.
    /// The file never leaves the device except as the parsed rows; all validation and the actual
    /// saving happen on the server.
    /// </summary>
    [Route("/setup/import/{Entity}")]
    public class ImportPage : ComponentBase
    {
        /// <summary>
        /// Size limit passed to OpenReadStream: 25 × 1024 × 1024 = 26,214,400 bytes. A bigger file
        /// makes the read throw, and OnFileAsync catches that and shows it as a read error.
        /// </summary>
        private const long MaxFileBytes = 25L * 1024 * 1024;

        [Inject] private NavigationManager Nav { get; set; } = default!;
        [Inject] private ToastService Toasts { get; set; } = default!;
        [Inject] private ICompanySetupHttpService Setup { get; set; } = default!;

        /// <summary>
        /// Route segment naming the import kind. OnParametersSet resolves it through ImportCatalog
        /// and restarts the wizard each time parameters are set.
        /// </summary>
        [Parameter] public string Entity { get; set; } = "";

        /// <summary>
        /// Null when the catalog has no kind for Entity. BuildRenderTree then shows only the
        /// "Unknown import" state, so the handlers that use _kind! are never wired up.
        /// </summary>
        private ImportKind? _kind;
        /// <summary>
        /// BuildRenderTree draws step 2 only while _sheet is set, and steps 3 and 4 only while
        /// _result is set. Setting _step without that data leaves only the header on screen.
        /// </summary>
        private int _step = 1;          // 1 file · 2 mapping · 3 preview · 4 done
        /// <summary>
        /// True while a file read or server call is in flight. It disables the file input and the
        /// action buttons and swaps their icons for spinners, so clicks are blocked until the call
        /// returns.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Message that RenderError shows inside whichever step is current. Each handler clears it
        /// or overwrites it before or after its work.
        /// </summary>
        private string? _error;

        private string? _fileName;
        /// <summary>
        /// Sheets from the last parsed file, in the reader's order. The sheet picker appears only
        /// when there is more than one.
        /// </summary>
        private List<ParsedSheet> _sheets = new();
        /// <summary>
        /// Sheet being mapped. Rows[0] is its header row and Rows[1..] are the data rows that
        /// BuildRequest sends.
        /// </summary>
        private ParsedSheet? _sheet;
        /// <summary>
        /// Trimmed header texts of _sheet. Each array index is the column index stored in _map and
        /// used by BuildRequest to pick cells.
        /// </summary>
        private string[] _headers = Array.Empty<string>();
        /// <summary>field key → column index (absent = not mapped).</summary>
        private readonly Dictionary<string, int> _map = new();

        /// <summary>
        /// Financial year picked in step 2. Validate requires it only when the kind sets
        /// NeedsFinancialYear.
        /// </summary>
        private int? _fyId;
        private DateOnly? _openingDate;
        /// <summary>
        /// Duplicate handling sent as the plain string "Update" or "Skip", set by the segment
        /// buttons in step 2. Reset leaves it and the other options unchanged.
        /// </summary>
        private string _dup = "Update";
        /// <summary>
        /// Missing-item policy, "AutoCreate" or "Reject". It is sent with every request, even for
        /// kinds whose step 2 does not show the choice.
        /// </summary>
        private string _missing = "AutoCreate";

        /// <summary>
        /// Latest server result. In step 3 it holds the dry run's result, or the real import's
        /// result when that import reported failure. In step 4 it holds the completed import's
        /// counts.
        /// </summary>
        private ImportResult? _result;

        /// <summary>
        /// Step 4 and any other value show "Done", so the subtitle counts only the three input
        /// steps.
        /// </summary>
        private string StepTitle => _step switch
        {
            1 => "Step 1 of 3 · Choose file",
            2 => "Step 2 of 3 · Match columns",
            3 => "Step 3 of 3 · Review",
            _ => "Done",
        };

        // ---------------- Layout ----------------

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Browser title. With no kind, _kind?.Title is null and only "Import " is rendered.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(0, "Import ");
                title.AddContent(1, _kind?.Title);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page");

            builder.OpenComponent<PageHeader>(5);
            // When _kind is null this concatenates to just "Import ".
            builder.AddComponentParameter(6, "Title", "Import " + _kind?.Title);
            builder.AddComponentParameter(7, "Subtitle", StepTitle);
            builder.AddComponentParameter(8, "BackHref", "/setup");
            builder.CloseComponent();

            // Exactly one branch renders. A step whose data is missing, such as step 3 with
            // _result null, draws nothing below the header.
            if (_kind == null)
            {
                builder.OpenComponent<States>(9);
                builder.AddComponentParameter(10, "Title", "Unknown import");
                builder.AddComponentParameter(11, "IconName", "search");
                builder.CloseComponent();
            }
            else if (_step == 1)
            {
                // Each helper is wrapped in a region so it can number its own frames from 0
                // without colliding with this method's sequence numbers.
                builder.OpenRegion(12);
                RenderFileStep(builder, _kind);
                builder.CloseRegion();
            }
            else if (_step == 2 && _sheet != null)
            {
                builder.OpenRegion(13);
                RenderMappingStep(builder, _kind, _sheet);
                builder.CloseRegion();
            }
            else if (_step == 3 && _result != null)
            {
                builder.OpenRegion(14);
                RenderReviewStep(builder, _result);
                builder.CloseRegion();
            }
            else if (_step == 4 && _result != null)
            {
                builder.OpenRegion(15);
                RenderDoneStep(builder, _result);
                builder.CloseRegion();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Step 1 renders the kind's description, a file picker wired to OnFileAsync, a spinner
        /// while reading, any error, and a banner listing the required fields.
        /// </summary>
        private void RenderFileStep(RenderTreeBuilder builder, ImportKind kind)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card pad");

            builder.OpenElement(2, "p");
            builder.AddContent(3, kind.Description);
            builder.AddContent(4, ". Upload an ");
            builder.AddMarkupContent(5, "<b>Excel (.xlsx)</b> or <b>CSV</b> file exported from Tally, Busy, Zoho or any spreadsheet — you'll match its columns to our fields next.");
            builder.CloseElement();
            builder.AddMarkupContent(6, "\n");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "field mt");
            builder.AddMarkupContent(9, "<label>Choose file</label>\n");
            builder.OpenComponent<InputFile>(10);
            builder.AddComponentParameter(11, "class", "input");
            // Choosing a file fires OnFileAsync. After the await completes, the component
            // re-renders and shows step 2 or the error.
            builder.AddComponentParameter(12, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileAsync));
            builder.AddComponentParameter(13, "accept", ".csv,.xlsx");
            builder.AddComponentParameter(14, "disabled", _busy);
            builder.CloseComponent();
            builder.CloseElement();

            if (_busy)
            {
                builder.AddMarkupContent(15, "<div class=\"hint\"><span class=\"spinner dark sm\"></span> Reading file…</div>");
            }

            builder.OpenRegion(16);
            RenderError(builder);
            builder.CloseRegion();

            builder.CloseElement();
            builder.AddMarkupContent(17, "\n");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "banner info mt");
            builder.OpenComponent<Icon>(20);
            builder.AddComponentParameter(21, "Name", "info");
            builder.CloseComponent();
            builder.OpenElement(22, "span");
            builder.AddContent(23, "Required fields: ");
            builder.OpenElement(24, "b");
            // Lists only required fields, by label and in catalog order. For example, fields A
            // (required), B, C (required) give "A, C".
            builder.AddContent(25, string.Join(", ", kind.Fields.Where(f => f.Required).Select(f => f.Label)));
            builder.CloseElement();
            // PickSheet's matching ignores case, spaces and punctuation and also accepts each
            // field's aliases, which is what this hint relies on.
            builder.AddContent(26, ". Column names don't have to match exactly.");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Step 2 shows the file summary with an optional sheet picker, one column dropdown per
        /// field, the kind-specific options, and the Change file / Check my data actions.
        /// </summary>
        private void RenderMappingStep(RenderTreeBuilder builder, ImportKind kind, ParsedSheet sheet)
        {
            // File summary and sheet picker
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card pad");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "bold");
            builder.AddContent(4, _fileName);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "muted small");
            // Row 0 is the header, so the data-row count is Rows.Count - 1. For example, 101
            // parsed rows show as 100 data rows. BuildRequest may send fewer, because it drops
            // rows with no mapped values.
            builder.AddContent(8, sheet.Rows.Count - 1);
            builder.AddMarkupContent(9, " data rows · ");
            builder.AddContent(10, _headers.Length);
            builder.AddContent(11, " columns");
            // The sheet name is added only when the file has several sheets, matching when the
            // picker below appears.
            builder.AddContent(12, _sheets.Count > 1 ? " · sheet “" + sheet.Name + "”" : "");
            builder.CloseElement();

            if (_sheets.Count > 1)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "field mt-s");
                builder.AddMarkupContent(15, "<label>Sheet</label>\n");
                builder.OpenElement(16, "select");
                builder.AddAttribute(17, "class", "select");
                // Picking a sheet runs PickSheet, which rebuilds _headers and re-runs
                // auto-matching, so any manual column choices are discarded.
                builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => PickSheet(e.Value?.ToString()!)));
                foreach (var s in _sheets)
                {
                    builder.OpenElement(19, "option");
                    builder.AddAttribute(20, "value", s.Name);
                    // The current sheet is marked selected by reference, since _sheet always
                    // points at an element of _sheets.
                    builder.AddAttribute(21, "selected", ReferenceEquals(s, sheet));
                    builder.AddContent(22, s.Name);
                    builder.AddContent(23, " (");
                    builder.AddContent(24, s.Rows.Count);
                    builder.AddContent(25, " rows)");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            // Column mapping
            builder.AddMarkupContent(26, "<div class=\"section-title\"><span>Match your columns</span></div>\n");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "card pad");
            foreach (var f in kind.Fields)
            {
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "field");

                builder.OpenElement(31, "label");
                builder.AddContent(32, f.Label);
                if (f.Required)
                {
                    builder.AddMarkupContent(33, "<span class=\"req\">*</span>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(34, "\n");

                builder.OpenElement(35, "select");
                // A required field with no column gets the "invalid" class. The class clears on
                // the next render once SetMap stores a column for it.
                builder.AddAttribute(36, "class", "select " + (f.Required && !_map.ContainsKey(f.Key) ? "invalid" : ""));
                // The "not in my file" option has value "", which int.TryParse rejects, so SetMap
                // removes the field's mapping instead of storing one.
                builder.AddAttribute(37, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetMap(f.Key, e.Value?.ToString())));

                builder.OpenElement(38, "option");
                builder.AddAttribute(39, "value", "");
                builder.AddMarkupContent(40, "— not in my file —");
                builder.CloseElement();

                for (var i = 0; i < _headers.Length; i++)
                {
                    var col = i;
                    builder.OpenElement(41, "option");
                    // The option value is the zero-based column index, which SetMap parses back
                    // into _map.
                    builder.AddAttribute(42, "value", col);
                    // Marks the column that the field is currently mapped to, whether auto-matched
                    // or picked by hand.
                    builder.AddAttribute(43, "selected", _map.TryGetValue(f.Key, out var mapped) && mapped == col);
                    // A blank header is shown as a one-based label. For example, an empty header
                    // at index 2 is shown as "Column 3".
                    builder.AddContent(44, string.IsNullOrWhiteSpace(_headers[col]) ? $"Column {col + 1}" : _headers[col]);
                    builder.CloseElement();
                }
                builder.CloseElement();

                if (!string.IsNullOrEmpty(f.Hint))
                {
                    builder.OpenElement(45, "span");
                    builder.AddAttribute(46, "class", "hint");
                    builder.AddContent(47, f.Hint);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            builder.CloseElement();

            // Options
            builder.AddMarkupContent(48, "<div class=\"section-title\"><span>Options</span></div>\n");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "card pad");

            if (kind.NeedsFinancialYear)
            {
                // Two-way binding through Value/ValueChanged keeps _fyId in step with the lookup.
                // The value is sent as FinancialYearId.
                builder.OpenComponent<LookupField>(51);
                builder.AddComponentParameter(52, "Kind", LookupKind.FinancialYear);
                builder.AddComponentParameter(53, "Label", "Financial year");
                builder.AddComponentParameter(54, "Required", true);
                builder.AddComponentParameter(55, "Value", _fyId);
                builder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => _fyId = v));
                builder.CloseComponent();
            }

            if (kind.NeedsOpeningDate)
            {
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "field");
                builder.AddMarkupContent(59, "<label>Opening date</label>\n");
                builder.OpenElement(60, "input");
                builder.AddAttribute(61, "type", "date");
                builder.AddAttribute(62, "class", "input");
                // The HTML date input takes its value as yyyy-MM-dd. Formatting with the invariant
                // culture keeps the device's locale from changing that text.
                builder.AddAttribute(63, "value", _openingDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                // The browser reports the chosen date as yyyy-MM-dd. A cleared or unparsable value
                // sets _openingDate to null, and null is what the request then carries.
                builder.AddAttribute(64, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    _openingDate = DateOnly.TryParse(e.Value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                        ? d
                        : null));
                builder.CloseElement();
                builder.AddMarkupContent(65, "\n<span class=\"hint\">Defaults to the start of the financial year.</span>");
                builder.CloseElement();
            }

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "field");
            builder.AddMarkupContent(68, "<label>If a record already exists</label>\n");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "seg");
            // Clicking either button only changes _dup. The "active" class follows on the next
            // render, and nothing is sent until preview or import.
            builder.OpenElement(71, "button");
            builder.AddAttribute(72, "class", _dup == "Update" ? "active" : "");
            builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _dup = "Update"));
            builder.AddContent(74, "Update it");
            builder.CloseElement();
            builder.OpenElement(75, "button");
            builder.AddAttribute(76, "class", _dup == "Skip" ? "active" : "");
            builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _dup = "Skip"));
            builder.AddContent(78, "Skip it");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Only the two bill kinds show this choice, but BuildRequest sends _missing for every
            // kind.
            if (kind.Key is "sales-bills" or "purchase-bills")
            {
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "field");
                builder.AddMarkupContent(81, "<label>Items not in your item master</label>\n");
                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "seg");
                builder.OpenElement(84, "button");
                builder.AddAttribute(85, "class", _missing == "AutoCreate" ? "active" : "");
                builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _missing = "AutoCreate"));
                builder.AddContent(87, "Create them");
                builder.CloseElement();
                builder.OpenElement(88, "button");
                builder.AddAttribute(89, "class", _missing == "Reject" ? "active" : "");
                builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _missing = "Reject"));
                builder.AddContent(91, "Reject row");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenRegion(92);
            RenderError(builder);
            builder.CloseRegion();

            // Actions
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "sticky-actions");
            builder.OpenElement(95, "button");
            builder.AddAttribute(96, "class", "btn");
            // "Change file" calls Reset and returns to step 1. The chosen options and financial
            // year are kept.
            builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reset));
            builder.AddAttribute(98, "disabled", _busy);
            builder.AddContent(99, "Change file");
            builder.CloseElement();
            builder.AddMarkupContent(100, "\n");
            builder.OpenElement(101, "button");
            builder.AddAttribute(102, "class", "btn btn-primary");
            // PreviewAsync validates the mapping, then sends a dry run. The page moves to step 3
            // only on a usable response.
            builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviewAsync));
            builder.AddAttribute(104, "disabled", _busy);
            if (_busy)
            {
                builder.AddMarkupContent(105, "<span class=\"spinner sm\"></span>");
            }
            else
            {
                builder.OpenComponent<Icon>(106);
                builder.AddComponentParameter(107, "Name", "check-circle");
                builder.CloseComponent();
            }
            builder.AddMarkupContent(108, " Check my data\n");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Step 3 renders the dry-run result: headline counts, optional debit/credit totals, the
        /// server summary, capped lists of errors, warnings and preview rows, then Back and Import
        /// now.
        /// </summary>
        private void RenderReviewStep(RenderTreeBuilder builder, ImportResult result)
        {
            // Headline counts
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "hero-card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "lbl");
            // The headline follows the server's Success flag, not this page's own count of errors.
            builder.AddContent(4, result.Success ? "Looks good" : "Needs attention");
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "val");
            builder.AddContent(8, result.TotalRows);
            builder.AddContent(9, " rows");
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "sub");
            // Each count gets its own outer sequence number, and RenderCount uses a region, so the
            // same fixed inner numbers can be reused by all four calls.
            RenderCount(builder, 13, result.Created, " new");
            RenderCount(builder, 14, result.Updated, " updated");
            RenderCount(builder, 15, result.Skipped, " skipped");
            RenderCount(builder, 16, result.Errors.Count, " errors");
            builder.CloseElement();
            builder.CloseElement();

            // The totals card appears when either total is present. A missing one is shown as zero
            // through GetValueOrDefault.
            if (result.TotalDebit.HasValue || result.TotalCredit.HasValue)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "card pad mt");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "kv");
                builder.AddMarkupContent(21, "<span>Total debit</span>");
                builder.OpenElement(22, "span");
                builder.AddAttribute(23, "class", "num");
                builder.AddContent(24, Fmt.Money(result.TotalDebit.GetValueOrDefault(), true));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(25, "\n");
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "kv");
                builder.AddMarkupContent(28, "<span>Total credit</span>");
                builder.OpenElement(29, "span");
                builder.AddAttribute(30, "class", "num");
                builder.AddContent(31, Fmt.Money(result.TotalCredit.GetValueOrDefault(), true));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (!string.IsNullOrWhiteSpace(result.Summary))
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "banner info mt");
                builder.OpenComponent<Icon>(34);
                builder.AddComponentParameter(35, "Name", "info");
                builder.CloseComponent();
                builder.OpenElement(36, "span");
                builder.AddContent(37, result.Summary);
                builder.CloseElement();
                builder.CloseElement();
            }

            // Errors
            if (result.Errors.Count > 0)
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "section-title");
                builder.AddMarkupContent(40, "<span>Errors (fix in your file and re-upload)</span>");
                builder.OpenElement(41, "span");
                // The header shows the full error count, while the list below shows only the first
                // 40 errors.
                builder.AddContent(42, result.Errors.Count);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(43, "\n");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "card list");
                // At most 40 errors are listed. For example, 55 errors show "55" in the header but
                // 40 entries.
                foreach (var err in result.Errors.Take(40))
                {
                    builder.OpenElement(46, "div");
                    builder.AddAttribute(47, "class", "list-item");
                    builder.AddAttribute(48, "style", "cursor:default");
                    builder.OpenElement(49, "span");
                    builder.AddAttribute(50, "class", "avatar bad");
                    builder.OpenComponent<Icon>(51);
                    builder.AddComponentParameter(52, "Name", "alert");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(53, "\n");
                    builder.OpenElement(54, "span");
                    builder.AddAttribute(55, "class", "li-body");
                    builder.OpenElement(56, "span");
                    builder.AddAttribute(57, "class", "li-title");
                    builder.AddAttribute(58, "style", "display:block");
                    builder.AddContent(59, "Row ");
                    builder.AddContent(60, err.Row);
                    // The field name is appended when the server gives one, for example "Row 12 ·
                    // Name". Otherwise only the row number is shown.
                    builder.AddContent(61, string.IsNullOrEmpty(err.Field) ? "" : " · " + err.Field);
                    builder.CloseElement();
                    builder.OpenElement(62, "span");
                    builder.AddAttribute(63, "class", "li-sub");
                    builder.AddAttribute(64, "style", "display:block;white-space:normal");
                    builder.AddContent(65, err.Message);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Warnings
            if (result.Warnings.Count > 0)
            {
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "section-title");
                builder.AddMarkupContent(68, "<span>Warnings</span>");
                builder.OpenElement(69, "span");
                builder.AddContent(70, result.Warnings.Count);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(71, "\n");
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "card list");
                // Warnings are capped at 20, while the header still shows the full count.
                foreach (var warn in result.Warnings.Take(20))
                {
                    builder.OpenElement(74, "div");
                    builder.AddAttribute(75, "class", "list-item");
                    builder.AddAttribute(76, "style", "cursor:default");
                    builder.OpenElement(77, "span");
                    builder.AddAttribute(78, "class", "avatar warn");
                    builder.OpenComponent<Icon>(79);
                    builder.AddComponentParameter(80, "Name", "info");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(81, "\n");
                    builder.OpenElement(82, "span");
                    builder.AddAttribute(83, "class", "li-body");
                    builder.OpenElement(84, "span");
                    builder.AddAttribute(85, "class", "li-title");
                    builder.AddAttribute(86, "style", "display:block");
                    builder.AddContent(87, "Row ");
                    builder.AddContent(88, warn.Row);
                    builder.CloseElement();
                    builder.OpenElement(89, "span");
                    builder.AddAttribute(90, "class", "li-sub");
                    builder.AddAttribute(91, "style", "display:block;white-space:normal");
                    builder.AddContent(92, warn.Message);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Preview rows
            if (result.Preview.Count > 0)
            {
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "section-title");
                builder.AddMarkupContent(95, "<span>Preview</span>");
                builder.OpenElement(96, "span");
                builder.AddContent(97, "first ");
                // The label shows how many preview rows are listed. For example, 12 rows give
                // "first 12" and 80 rows give "first 30".
                builder.AddContent(98, Math.Min(30, result.Preview.Count));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(99, "\n");
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "card list");
                foreach (var row in result.Preview.Take(30))
                {
                    // The badge style follows the row's action: "Error" gives bad, "Skip" gives
                    // none, "Update" gives info, and any other action gives ok.
                    var badge = row.Action switch
                    {
                        "Error" => "bad",
                        "Skip" => "",
                        "Update" => "info",
                        _ => "ok",
                    };
                    builder.OpenElement(102, "div");
                    builder.AddAttribute(103, "class", "list-item");
                    builder.AddAttribute(104, "style", "cursor:default");
                    builder.OpenElement(105, "span");
                    builder.AddAttribute(106, "class", "badge " + badge);
                    builder.AddContent(107, row.Action);
                    builder.CloseElement();
                    builder.AddMarkupContent(108, "\n");
                    builder.OpenElement(109, "span");
                    builder.AddAttribute(110, "class", "li-body");
                    builder.OpenElement(111, "span");
                    builder.AddAttribute(112, "class", "li-title");
                    builder.AddAttribute(113, "style", "display:block");
                    builder.AddContent(114, row.Key);
                    builder.CloseElement();
                    if (!string.IsNullOrEmpty(row.Detail))
                    {
                        builder.OpenElement(115, "span");
                        builder.AddAttribute(116, "class", "li-sub");
                        builder.AddAttribute(117, "style", "display:block");
                        builder.AddContent(118, row.Detail);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenRegion(119);
            RenderError(builder);
            builder.CloseRegion();

            // Actions
            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "sticky-actions");
            builder.OpenElement(122, "button");
            builder.AddAttribute(123, "class", "btn");
            // Back returns to step 2 with the map, options and _result kept. The next check
            // replaces _result.
            builder.AddAttribute(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _step = 2));
            builder.AddAttribute(125, "disabled", _busy);
            builder.AddContent(126, "Back");
            builder.CloseElement();
            builder.AddMarkupContent(127, "\n");
            builder.OpenElement(128, "button");
            builder.AddAttribute(129, "class", "btn btn-primary");
            builder.AddAttribute(130, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportAsync));
            // Import stays disabled unless the dry run reported success, so a real import only
            // follows a successful preview.
            builder.AddAttribute(131, "disabled", _busy || !result.Success);
            if (_busy)
            {
                builder.AddMarkupContent(132, "<span class=\"spinner sm\"></span>");
            }
            else
            {
                builder.OpenComponent<Icon>(133);
                builder.AddComponentParameter(134, "Name", "upload");
                builder.CloseComponent();
            }
            builder.AddMarkupContent(135, " Import now\n");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws one bold number with its label, such as "3 new". The region lets each call reuse
        /// sequence numbers 0–3 under the caller's distinct sequence.
        /// </summary>
        private static void RenderCount(RenderTreeBuilder builder, int sequence, int count, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.OpenElement(1, "b");
            builder.AddContent(2, count);
            builder.CloseElement();
            builder.AddContent(3, label);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Step 4 shows the completion state with the created, updated and skipped counts, plus a
        /// link back to /setup as its child content.
        /// </summary>
        private void RenderDoneStep(RenderTreeBuilder builder, ImportResult result)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.OpenComponent<States>(2);
            builder.AddComponentParameter(3, "Title", "Import complete");
            // For example, 10 created, 2 updated and 1 skipped render as "10 created · 2 updated ·
            // 1 skipped".
            builder.AddComponentParameter(4, "Message", $"{result.Created} created · {result.Updated} updated · {result.Skipped} skipped");
            builder.AddComponentParameter(5, "IconName", "check-circle");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "a");
                content.AddAttribute(1, "class", "btn btn-primary");
                content.AddAttribute(2, "href", "/setup");
                content.OpenComponent<Icon>(3);
                content.AddComponentParameter(4, "Name", "check");
                content.CloseComponent();
                content.AddContent(5, " Back to Company Setup");
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders nothing when there is no error. Callers wrap it in a region, so its sequence
        /// numbers start at 0 in every step.
        /// </summary>
        private void RenderError(RenderTreeBuilder builder)
        {
            if (_error == null) return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "banner err mt");
            builder.OpenComponent<Icon>(2);
            builder.AddComponentParameter(3, "Name", "alert");
            builder.CloseComponent();
            builder.OpenElement(4, "span");
            builder.AddContent(5, _error);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs each time parameters are set, so moving from one import kind to another within the
        /// same component instance starts again at step 1 with the new kind.
        /// </summary>
        protected override void OnParametersSet()
        {
            _kind = ImportCatalog.Find(Entity);
            Reset();
        }

        /// <summary>
        /// Clears the step, sheets, selected sheet, map, error and result. _fileName, _headers,
        /// _fyId, _openingDate and both option strings are left as they are.
        /// </summary>
        private void Reset()
        {
            _step = 1;
            _sheets = new List<ParsedSheet>();
            _sheet = null;
            _map.Clear();
            _error = null;
            _result = null;
        }

        // ---------------- Step 1: file + parse ----------------

        private async Task OnFileAsync(InputFileChangeEventArgs e)
        {
            // Clears any earlier error and sets busy, so the input is disabled and the "Reading
            // file…" hint shows on the next render.
            _error = null;
            _busy = true;
            try
            {
                // The stream is disposed when the try block ends, whether parsing succeeds or
                // throws.
                await using var stream = e.File.OpenReadStream(MaxFileBytes);
                // Parsing goes by the stream and file name. Exceptions from the reader or the size
                // limit fall through to the catch below.
                _sheets = await ImportFileReader.ReadAsync(stream, e.File.Name);
                // The file name is stored only after a successful read, so a failed read keeps the
                // earlier name.
                _fileName = e.File.Name;

                // Prefer the first sheet that has data.
                var first = _sheets.FirstOrDefault(s => s.Rows.Count > 1);
                // Count > 1 means a header row plus at least one data row. A header-only or empty
                // sheet is passed over, and a file of only such sheets gives the no-data error.
                if (first == null)
                {
                    _error = "No data rows found in this file.";
                }
                else
                {
                    // PickSheet sets _sheet, _headers and the auto-matched map before the step
                    // changes, so step 2 renders with them filled in.
                    PickSheet(first.Name);
                    _step = 2;
                }
            }
            catch (Exception ex)
            {
                // The exception's message is shown to the user, and the page stays on step 1.
                _error = "Couldn't read this file: " + ex.Message;
            }
            finally
            {
                // The finally block clears busy on every path, success or failure, so the input is
                // enabled again.
                _busy = false;
            }
        }

        /// <summary>
        /// Selects a sheet by name and rebuilds the headers and the auto-matched map from its first
        /// row.
        /// </summary>
        private void PickSheet(string name)
        {
            // Falls back to the first sheet when no sheet has this name.
            _sheet = _sheets.FirstOrDefault(s => s.Name == name) ?? _sheets.First();
            // Null header cells become "" and are trimmed. A sheet with no rows gives no headers,
            // so nothing can be mapped.
            _headers = _sheet.Rows.Count > 0 ? _sheet.Rows[0].Select(h => (h ?? "").Trim()).ToArray() : Array.Empty<string>();

            // Auto-matching starts from an empty map, so any earlier manual choices are lost.
            _map.Clear();
            for (var i = 0; i < _headers.Length; i++)
            {
                var n = Norm(_headers[i]);
                // Headers with no letters or digits normalise to "" and are never matched.
                if (n.Length == 0) continue;
                // Takes the first field in catalog order whose label, key or any alias normalises
                // to this header, skipping fields already mapped. Each field gets at most one
                // column, the leftmost match. For example, two columns both headed "Name" map only
                // the first.
                var f = _kind!.Fields.FirstOrDefault(ff =>
                    !_map.ContainsKey(ff.Key) &&
                    (Norm(ff.Label) == n || Norm(ff.Key) == n || ff.Aliases.Any(a => Norm(a) == n)));
                if (f != null) _map[f.Key] = i;
            }
        }

        /// <summary>
        /// Keeps only letters and digits and lowercases them. For example, "Opening Bal." gives
        /// "openingbal", and null gives "", so spacing, case and punctuation don't affect matching.
        /// </summary>
        private static string Norm(string? s)
            => new string((s ?? "").Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

        /// <summary>
        /// A parsable index sets or replaces the field's column. Anything else, including the empty
        /// "not in my file" value, removes the field from the map.
        /// </summary>
        private void SetMap(string key, string? idx)
        {
            if (int.TryParse(idx, out var i)) _map[key] = i;
            else _map.Remove(key);
        }

        // ---------------- Build request ----------------

        private ImportRequest BuildRequest(bool dryRun)
        {
            // Options are copied from the page state at call time, so preview and import each send
            // what is selected when they are pressed.
            var req = new ImportRequest
            {
                DryRun = dryRun,
                FinancialYearId = _fyId,
                OpeningDate = _openingDate,
                DuplicateMode = _dup,
                MissingItemPolicy = _missing,
            };

            // Starts at 1 to skip the header row.
            for (var r = 1; r < _sheet!.Rows.Count; r++)
            {
                var src = _sheet.Rows[r];
                // Uses the sheet's own row number when the reader supplied one. Otherwise it uses
                // r + 1, so data row 1 becomes row 2, counting the header as row 1. Server errors
                // then point at rows in the user's file.
                var row = new ImportRow { RowNumber = r < _sheet.RowNumbers.Count ? _sheet.RowNumbers[r] : r + 1 };
                var hasData = false;
                // Only mapped fields are written, so unmapped fields are absent from Values rather
                // than present with null.
                foreach (var (key, idx) in _map)
                {
                    // A row shorter than the mapped column index yields null. Cells are trimmed.
                    var v = idx < src.Length ? src[idx]?.Trim() : null;
                    if (!string.IsNullOrEmpty(v)) hasData = true;
                    // Blank or whitespace-only cells are sent as null.
                    row.Values[key] = string.IsNullOrEmpty(v) ? null : v;
                }
                // Rows whose mapped cells are all blank are dropped, so the request can hold fewer
                // rows than step 2's data-row count.
                if (hasData) req.Rows.Add(row);
            }

            return req;
        }

        private bool Validate()
        {
            // Collects the labels of required fields that have no column, in catalog order, for
            // the error message.
            var missing = _kind!.Fields.Where(f => f.Required && !_map.ContainsKey(f.Key)).Select(f => f.Label).ToList();
            if (missing.Count > 0)
            {
                _error = "Match these required fields: " + string.Join(", ", missing);
                return false;
            }
            // A financial year is required only for kinds that set NeedsFinancialYear. The opening
            // date is never checked here.
            if (_kind.NeedsFinancialYear && _fyId == null)
            {
                _error = "Select the financial year.";
                return false;
            }
            // Success clears any earlier error so the banner disappears.
            _error = null;
            return true;
        }

        // ---------------- Preview → Import ----------------

        private async Task PreviewAsync()
        {
            // On failure Validate has already set _error, and the page stays in step 2.
            if (!Validate()) return;
            _busy = true;

            // A dry run: the same endpoint as the real import, with DryRun true.
            var res = await Setup.ImportAsync(_kind!.Key, BuildRequest(true));
            _busy = false;

            // If the call fails or returns no data, a message is set, busy has already been
            // cleared, and the page stays on step 2.
            if (!res.Success || res.Data == null) { _error = J.Error(res, "Could not check the file."); return; }
            _result = res.Data;
            _step = 3;
        }

        private async Task ImportAsync()
        {
            _busy = true;
            _error = null;

            // The request is rebuilt with DryRun false from the current map and options, not
            // reused from the preview.
            var res = await Setup.ImportAsync(_kind!.Key, BuildRequest(false));
            _busy = false;

            // On a failed call or empty data, _result still holds the preview, and the page stays
            // on step 3 with this message.
            if (!res.Success || res.Data == null) { _error = J.Error(res, "Import failed."); return; }

            _result = res.Data;
            // If the server reports an unsuccessful import, its new result replaces the preview in
            // step 3, and the banner states that nothing was saved.
            if (!res.Data.Success)
            {
                _step = 3;
                _error = "The import reported errors — nothing was saved.";
                return;
            }

            // Only a successful import shows the toast and moves to step 4, where RenderDoneStep
            // reads the counts from _result.
            Toasts.Success("Import complete");
            _step = 4;
        }
    }
}
