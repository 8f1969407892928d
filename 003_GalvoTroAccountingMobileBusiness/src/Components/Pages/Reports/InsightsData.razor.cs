/*
 * Renders the Insights data page by hand through a RenderTreeBuilder and drives it from private
 * fields that every handler changes. The _tab field picks one of three views: status, upload and
 * history. The upload view switches between a file form and a review of a checked file depending
 * on whether _review is set. Requests go through the injected IBiDataHttpService, and most results
 * are unwrapped by Take, which records failures in _error for the banner. Long actions run inside
 * WorkAsync, which sets _busy so buttons are disabled and a repeat press is dropped. A file goes
 * from upload to review, is adjusted by change requests that each return a fresh review, and ends
 * either committed into history or discarded.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model;
using GalvoTro.Accounting.Model.DTOs.Intelligence;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Reports
{
    /// <summary>The Insights data page: how fresh the figures are, loading older data, and the
    /// history of every load with the choice to remove an upload.</summary>
    [Route("/reports/insights-data")]
    public class InsightsData : ComponentBase
    {
        #region Fields
        /// <summary>
        /// Toasts shows success messages after refresh, commit and removal. Share hands the sample
        /// file to the device. Data carries every request this page sends.
        /// </summary>
        [Inject] private ToastService Toasts { get; set; } = default!;
        [Inject] private ShareService Share { get; set; } = default!;
        [Inject] private IBiDataHttpService Data { get; set; } = default!;
        /// <summary>
        /// Selects which view BuildRenderTree draws. It starts at status, so the first paint shows
        /// the status skeleton while OnAfterRenderAsync fetches.
        /// </summary>
        string? _tab = "status";          // status | upload | history
        /// <summary>
        /// _error feeds the red banner and is cleared by WorkAsync and ShowAsync. _busy holds the
        /// spinner text; while it is non-null, buttons are disabled and WorkAsync ignores new
        /// actions.
        /// </summary>
        string? _error;
        string? _busy;
        /// <summary>
        /// Format code sent with the file, the template request and the fields request; the form
        /// labels A as business data and B as account data. Switching it resets _type because the
        /// type list differs per format.
        /// </summary>
        string _format = "A";
        /// <summary>
        /// Row type used when the file has no type column; empty means the file carries its own
        /// type column.
        /// </summary>
        string _type = "";
        /// <summary>
        /// Inputs of the Correct a value card. Open clears all three for each new review, and a
        /// successful FixAsync clears only the two values, keeping the chosen field.
        /// </summary>
        string _fixField = "";
        string _fixFrom = "";
        string _fixTo = "";
        /// <summary>
        /// _showColumns toggles the column-matching card. _replacePeriod is sent with the commit
        /// and asks for earlier uploaded rows of the same types in the period to be removed first.
        /// </summary>
        bool _showColumns;
        bool _replacePeriod;
        /// <summary>
        /// Starts true and is set from the rules request on first render. When false, the Upload
        /// chip and the Continue and Remove actions in history are hidden.
        /// </summary>
        bool _canUpload = true;
        /// <summary>
        /// Used as the key of the InputFile component and bumped on every upload attempt. This
        /// creates a fresh file input each time, so picking the same file again still raises a
        /// change.
        /// </summary>
        int _inputKey;
        /// <summary>
        /// BatchId of the history row armed for removal; 0 means none is armed. The first tap sets
        /// it, and a second tap on the same row runs UndoAsync.
        /// </summary>
        long _confirm;
        BiDataStatus? _status;
        /// <summary>
        /// The review of the file being checked. When set, the upload tab shows it instead of the
        /// file form, and each change request replaces it with the server's new review.
        /// </summary>
        BiImportReview? _review;
        /// <summary>
        /// History list; it stays null until first loaded, which renders the loading skeleton.
        /// </summary>
        List<BiImportBatchItem>? _batches;
        /// <summary>
        /// Target fields for the current format, loaded before an upload or a resumed review. They
        /// fill the column-matching choices and, filtered to Text kind, the field list for
        /// corrections.
        /// </summary>
        List<BiImportField> _fields = [];
        #endregion
        #region Layout

        /// <summary>
        /// Builds the whole page on each render. The sequence numbers are fixed literals per source
        /// position, which Blazor's diff uses to match elements between renders. A new element
        /// therefore needs its own unused number rather than a renumbering of existing ones, and
        /// numbers repeat inside loops on purpose. Only one body view is drawn, chosen from _tab
        /// and _review.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Insights data")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, " ");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "page");
            builder.OpenComponent<PageHeader>(6);
            builder.AddComponentParameter(7, "Title", "Insights data");
            builder.AddComponentParameter(8, "Subtitle", "Refresh, upload and history");
            builder.AddComponentParameter(9, "BackHref", "/reports?group=bi");
            builder.CloseComponent();
            builder.AddMarkupContent(10, " ");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "chips");
            builder.OpenElement(13, "button");
            // Each chip gets the active class when it matches _tab. Clicking calls ShowAsync,
            // which also reloads data for the status and history tabs.
            builder.AddAttribute(14, "class", "chip " + (_tab == "status" ? "active" : ""));
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAsync("status")));
            builder.AddContent(16, "Status");
            builder.CloseElement();
            // Hidden when the rules request on first render did not succeed.
            if (_canUpload)
            {
                builder.OpenElement(17, "button");
                builder.AddAttribute(18, "class", "chip " + (_tab == "upload" ? "active" : ""));
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAsync("upload")));
                builder.AddContent(20, "Upload");
                builder.CloseElement();
            }
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "class", "chip " + (_tab == "history" ? "active" : ""));
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAsync("history")));
            builder.AddContent(24, "History");
            builder.CloseElement();
            builder.CloseElement();

            // Shows the last failure written by Take or by a handler's own input checks.
            if (_error is not null)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "banner err mb");
                builder.OpenComponent<Icon>(27);
                builder.AddComponentParameter(28, "Name", "alert");
                builder.CloseComponent();
                builder.OpenElement(29, "span");
                builder.AddContent(30, _error);
                builder.CloseElement();
                builder.CloseElement();
            }
            // Shown while a WorkAsync action runs; the text is the message that action passed in.
            if (_busy is not null)
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "hint mb");
                builder.AddMarkupContent(33, "<span class=\"spinner dark sm\"></span> ");
                builder.AddContent(34, _busy);
                builder.CloseElement();
            }

            if (_tab == "status")
            {
                RenderStatus(builder);
            }
            else if (_tab == "upload" && _review is null)
            {
                // With no review in hand, the upload tab shows the file form. Once UploadAsync or
                // ContinueAsync sets _review, the same tab shows the review, and the
                // null-forgiving operator below relies on this branch order.
                RenderUploadForm(builder);
            }
            else if (_tab == "upload")
            {
                RenderReview(builder, _review!);
            }
            else if (_tab == "history")
            {
                RenderHistory(builder);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the freshness card, the refresh button and one row per data kind from _status. A
        /// null _status renders a four-row loading skeleton, which is what the page shows until the
        /// first LoadStatusAsync returns.
        /// </summary>
        void RenderStatus(RenderTreeBuilder builder)
        {
            if (_status is null)
            {
                builder.OpenComponent<States>(35);
                builder.AddComponentParameter(36, "Mode", "loading");
                builder.AddComponentParameter(37, "Rows", 4);
                builder.CloseComponent();
                return;
            }
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "hero-card");
            builder.AddMarkupContent(40, "<div class=\"lbl\">Accounting data as of</div> ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "val");
            builder.AddAttribute(43, "style", "font-size:1.3rem");
            // The UTC refresh time is shown in the device's local time. A null time means the
            // books were never copied, so a fixed text is shown instead.
            builder.AddContent(44, _status.LastRefreshedUtc?.ToLocalTime().ToString("dd MMM yyyy, h:mm tt") ?? "Not copied yet");
            builder.CloseElement();
            builder.AddMarkupContent(45, " ");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "sub");
            builder.OpenElement(48, "span");
            builder.OpenElement(49, "b");
            builder.AddContent(50, _status.LiveRows.ToString("N0"));
            builder.CloseElement();
            builder.AddContent(51, " from books");
            builder.CloseElement();
            builder.OpenElement(52, "span");
            builder.OpenElement(53, "b");
            builder.AddContent(54, _status.UploadedRows.ToString("N0"));
            builder.CloseElement();
            builder.AddContent(55, " uploaded");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Shown when the status reports that the books changed after the last copy, prompting
            // a refresh.
            if (_status.BooksChangedSince)
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "banner info mt");
                builder.OpenComponent<Icon>(58);
                builder.AddComponentParameter(59, "Name", "info");
                builder.CloseComponent();
                builder.AddMarkupContent(60, "<span>The books changed after this. Refresh to include the changes.</span>");
                builder.CloseElement();
            }
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "class", "btn btn-primary mt");
            builder.AddAttribute(63, "style", "width:100%");
            // Disabled while any WorkAsync action runs; WorkAsync would also ignore the press.
            builder.AddAttribute(64, "disabled", _busy is not null);
            builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshAsync));
            builder.OpenComponent<Icon>(66);
            builder.AddComponentParameter(67, "Name", "refresh");
            builder.CloseComponent();
            builder.AddContent(68, " Refresh from the books");
            builder.CloseElement();
            builder.AddMarkupContent(69, "<div class=\"section-title\"><span>What the reports work from</span></div> ");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "card list");
            // Each kind shows its source as readable text via SourceName and its date span via
            // Period, with the row count on the right.
            foreach (var kind in _status.Kinds)
            {
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "list-item");
                builder.AddAttribute(74, "style", "cursor:default");
                builder.OpenElement(75, "span");
                builder.AddAttribute(76, "class", "li-body");
                builder.OpenElement(77, "span");
                builder.AddAttribute(78, "class", "li-title");
                builder.AddAttribute(79, "style", "display:block");
                builder.AddContent(80, kind.Kind);
                builder.CloseElement();
                builder.AddMarkupContent(81, " ");
                builder.OpenElement(82, "span");
                builder.AddAttribute(83, "class", "li-sub");
                builder.AddAttribute(84, "style", "display:block");
                builder.AddContent(85, SourceName(kind.DataSource));
                builder.AddMarkupContent(86, " · ");
                builder.AddContent(87, Period(kind.FirstDate, kind.LastDate));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(88, " ");
                builder.OpenElement(89, "span");
                builder.AddAttribute(90, "class", "num");
                builder.AddContent(91, kind.Rows.ToString("N0"));
                builder.CloseElement();
                builder.CloseElement();
            }
            // An empty kinds list gets a single placeholder row inside the same card.
            if (_status.Kinds.Count == 0)
            {
                builder.AddMarkupContent(92, "<div class=\"list-item\" style=\"cursor:default\"><span class=\"li-body\">No data yet.</span></div>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the format choice, the fallback row type, the file picker and the sample-file
        /// button. Picking a file starts UploadAsync at once; there is no separate submit.
        /// </summary>
        void RenderUploadForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "card pad");
            builder.AddMarkupContent(95, "<p>Add older data from other software. Uploading never changes your books.</p> ");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "field");
            builder.AddMarkupContent(98, "<label>The file holds</label> ");
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "seg");
            builder.OpenElement(101, "button");
            builder.AddAttribute(102, "class", _format == "A" ? "active" : "");
            // Changing format clears _type, because a value chosen for one format is not in the
            // other format's list.
            builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _format = "A";
                _type = "";
            }));
            builder.AddContent(104, "Business data");
            builder.CloseElement();
            builder.AddMarkupContent(105, " ");
            builder.OpenElement(106, "button");
            builder.AddAttribute(107, "class", _format == "B" ? "active" : "");
            builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _format = "B";
                _type = "";
            }));
            builder.AddContent(109, "Account data");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(110, " ");
            builder.OpenElement(111, "span");
            builder.AddAttribute(112, "class", "hint");
            // The hint text follows the selected format.
            builder.AddContent(113, _format == "A"
                ? "Sales, purchases, stock, items, parties and targets: one row per bill line."
                : "Ledger entries, receipts, payments and budgets: one row per ledger line.");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(114, " ");
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "field");
            builder.AddMarkupContent(117, "<label>If the file has no type column, every row is</label> ");
            builder.OpenElement(118, "select");
            builder.AddAttribute(119, "class", "select");
            // This value, onchange binder and SetUpdatesAttributeName trio is the hand-written
            // form of a two-way bind on _type. The first option carries an empty value, meaning
            // the file has its own type column.
            builder.AddAttribute(120, "value", BindConverter.FormatValue(_type));
            builder.AddAttribute(121, "onchange", EventCallback.Factory.CreateBinder(this, value => _type = value, _type));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(122, "option");
            builder.AddAttribute(123, "value");
            builder.AddContent(124, "(the file has a type column)");
            builder.CloseElement();
            if (_format == "A")
            {
                // Business kinds come as value and label pairs, while account kinds below use the
                // same text for both value and label.
                foreach (var (value, label) in BiRowKinds.Business)
                {
                    builder.OpenElement(125, "option");
                    builder.AddAttribute(126, "value", value);
                    builder.AddContent(127, label);
                    builder.CloseElement();
                }
            }
            else
            {
                foreach (var kind in BiRowKinds.Account)
                {
                    builder.OpenElement(128, "option");
                    builder.AddAttribute(129, "value", kind);
                    builder.AddContent(130, kind);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(131, " ");
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "field");
            builder.OpenElement(134, "label");
            builder.AddContent(135, "Choose file (.xlsx or .csv, up to ");
            // The 50 shown here must agree with the 52,428,800-byte limit in UploadAsync, which is
            // 50 × 1024 × 1024.
            builder.AddContent(136, 50);
            builder.AddContent(137, " MB)");
            builder.CloseElement();
            builder.AddMarkupContent(138, " ");
            builder.OpenComponent<InputFile>(139);
            builder.AddComponentParameter(140, "class", "input");
            builder.AddComponentParameter(141, "accept", ".csv,.xlsx");
            // The picker is disabled during any action, so a second file cannot start while one is
            // being read.
            builder.AddComponentParameter(142, "disabled", _busy is not null);
            builder.AddComponentParameter(143, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, UploadAsync));
            // Keying on _inputKey makes Blazor replace the InputFile after each upload attempt,
            // resetting its selection.
            builder.SetKey(_inputKey);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(144, " ");
            builder.OpenElement(145, "button");
            builder.AddAttribute(146, "class", "btn mt");
            builder.AddAttribute(147, "disabled", _busy is not null);
            builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareTemplateAsync));
            builder.OpenComponent<Icon>(149);
            builder.AddComponentParameter(150, "Name", "download");
            builder.CloseComponent();
            builder.AddContent(151, " Get the sample file");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws a checked file: counts, period, sheet choice, totals, issues, spelling groups, the
        /// correction card, column matching, the replace option and the discard and load buttons.
        /// Every control that changes the file goes through ApplyAsync, FixAsync or MergeAsync. The
        /// page then redraws from the review the server returns.
        /// </summary>
        void RenderReview(RenderTreeBuilder builder, BiImportReview review)
        {
            // Rows that will load are those neither in error nor skipped; for example, 1,200 rows
            // with 30 errors and 20 skipped gives 1,150 ready. The Load rows button is disabled
            // when this is zero or less.
            var ready = review.Rows - review.Errors - review.Skipped;
            builder.OpenElement(152, "div");
            builder.AddAttribute(153, "class", "hero-card");
            builder.OpenElement(154, "div");
            builder.AddAttribute(155, "class", "lbl");
            builder.AddContent(156, review.FileName);
            builder.CloseElement();
            builder.AddMarkupContent(157, " ");
            builder.OpenElement(158, "div");
            builder.AddAttribute(159, "class", "val");
            builder.AddContent(160, ready.ToString("N0"));
            builder.AddContent(161, " rows ready");
            builder.CloseElement();
            builder.AddMarkupContent(162, " ");
            builder.OpenElement(163, "div");
            builder.AddAttribute(164, "class", "sub");
            builder.OpenElement(165, "span");
            builder.OpenElement(166, "b");
            builder.AddContent(167, review.Fixed);
            builder.CloseElement();
            builder.AddContent(168, " cleaned");
            builder.CloseElement();
            builder.OpenElement(169, "span");
            builder.OpenElement(170, "b");
            builder.AddContent(171, review.Warnings);
            builder.CloseElement();
            builder.AddContent(172, " to check");
            builder.CloseElement();
            builder.OpenElement(173, "span");
            builder.OpenElement(174, "b");
            builder.AddContent(175, review.Errors);
            builder.CloseElement();
            builder.AddContent(176, " errors");
            builder.CloseElement();
            builder.OpenElement(177, "span");
            builder.OpenElement(178, "b");
            builder.AddContent(179, review.Skipped);
            builder.CloseElement();
            builder.AddContent(180, " skipped");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(181, " ");
            builder.OpenElement(182, "p");
            builder.AddAttribute(183, "class", "small muted mt-s");
            builder.AddContent(184, Period(review.PeriodFrom, review.PeriodTo));
            builder.CloseElement();

            // The sheet picker appears only when the workbook has more than one sheet. Its value
            // is not two-way bound: the selection shown comes from review.Sheet in the review
            // returned after the change.
            if (review.Sheets.Count > 1)
            {
                builder.OpenElement(185, "div");
                builder.AddAttribute(186, "class", "field");
                builder.AddMarkupContent(187, "<label>Sheet</label> ");
                builder.OpenElement(188, "select");
                builder.AddAttribute(189, "class", "select");
                builder.AddAttribute(190, "value", review.Sheet);
                // Only the Sheet member of the change is set, asking for the file to be read again
                // from the chosen sheet.
                builder.AddAttribute(191, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                    e => ApplyAsync(new BiImportChange { Sheet = e.Value?.ToString() })));
                foreach (var sheet in review.Sheets)
                {
                    builder.OpenElement(192, "option");
                    builder.AddAttribute(193, "value", sheet);
                    builder.AddContent(194, sheet);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            if (review.Totals.Count > 0)
            {
                builder.AddMarkupContent(195, "<div class=\"section-title\"><span>Totals to compare</span></div> ");
                builder.OpenElement(196, "div");
                builder.AddAttribute(197, "class", "card pad");
                foreach (var total in review.Totals)
                {
                    builder.OpenElement(198, "div");
                    builder.AddAttribute(199, "class", "kv");
                    builder.OpenElement(200, "span");
                    builder.AddContent(201, total.Kind);
                    builder.AddMarkupContent(202, " · ");
                    builder.AddContent(203, total.Documents.ToString("N0"));
                    builder.AddContent(204, " documents");
                    builder.CloseElement();
                    builder.OpenElement(205, "span");
                    builder.AddAttribute(206, "class", "num");
                    // Business-format totals show the amount and account-format totals the debit
                    // side. The choice uses the review's own format rather than the form's
                    // _format.
                    builder.AddContent(207, Fmt.Money(review.Format == "A" ? total.Amount : total.Debit, true));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            if (review.Issues.Count > 0)
            {
                builder.OpenElement(208, "div");
                builder.AddAttribute(209, "class", "section-title");
                builder.AddMarkupContent(210, "<span>What was found</span>");
                builder.OpenElement(211, "span");
                // The header count is the full number of issues, even though the list below stops
                // at 30.
                builder.AddContent(212, review.Issues.Count);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(213, " ");
                builder.OpenElement(214, "div");
                builder.AddAttribute(215, "class", "card list");
                // Only the first 30 issues are listed, to keep the page short.
                foreach (var issue in review.Issues.Take(30))
                {
                    builder.OpenElement(216, "div");
                    builder.AddAttribute(217, "class", "list-item");
                    builder.AddAttribute(218, "style", "cursor:default");
                    builder.OpenElement(219, "span");
                    // Issues with Error severity get the bad style; every other severity is drawn
                    // as a warning.
                    builder.AddAttribute(220, "class", "avatar " + (issue.Severity == "Error" ? "bad" : "warn"));
                    builder.OpenComponent<Icon>(221);
                    builder.AddComponentParameter(222, "Name", "alert");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(223, " ");
                    builder.OpenElement(224, "span");
                    builder.AddAttribute(225, "class", "li-body");
                    builder.OpenElement(226, "span");
                    builder.AddAttribute(227, "class", "li-title");
                    builder.AddAttribute(228, "style", "display:block;white-space:normal");
                    builder.AddContent(229, issue.Message);
                    builder.CloseElement();
                    builder.AddMarkupContent(230, " ");
                    builder.OpenElement(231, "span");
                    builder.AddAttribute(232, "class", "li-sub");
                    builder.AddAttribute(233, "style", "display:block");
                    builder.AddContent(234, issue.Rows.ToString("N0"));
                    builder.AddMarkupContent(235, " rows · sheet rows ");
                    // SampleRows are sheet row numbers joined with commas, so the user can find
                    // examples in the file.
                    builder.AddContent(236, string.Join(", ", issue.SampleRows));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            if (review.SameNames.Count > 0)
            {
                builder.AddMarkupContent(237, "<div class=\"section-title\"><span>Same name written differently</span></div> ");
                builder.OpenElement(238, "div");
                builder.AddAttribute(239, "class", "card list");
                // At most 15 groups of differing spellings are shown.
                foreach (var same in review.SameNames.Take(15))
                {
                    builder.OpenElement(240, "div");
                    builder.AddAttribute(241, "class", "list-item");
                    builder.AddAttribute(242, "style", "cursor:default");
                    builder.OpenElement(243, "span");
                    builder.AddAttribute(244, "class", "li-body");
                    builder.OpenElement(245, "span");
                    builder.AddAttribute(246, "class", "li-sub");
                    builder.AddAttribute(247, "style", "display:block;white-space:normal");
                    builder.AddContent(248, string.Join(" | ", same.Spellings));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(249, " ");
                    builder.OpenElement(250, "button");
                    builder.AddAttribute(251, "class", "chip");
                    builder.AddAttribute(252, "disabled", _busy is not null);
                    // Use one sends a fix for each spelling other than the suggested one, so every
                    // variant is rewritten to the suggestion. For spellings North Store, north
                    // store and Nth Store with North Store suggested, two fixes are sent.
                    builder.AddAttribute(253, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MergeAsync(same)));
                    builder.AddContent(254, "Use one");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.AddMarkupContent(255, "<div class=\"section-title\"><span>Correct a value</span></div> ");
            builder.OpenElement(256, "div");
            builder.AddAttribute(257, "class", "card pad");
            builder.OpenElement(258, "div");
            builder.AddAttribute(259, "class", "field");
            builder.AddMarkupContent(260, "<label>Field</label> ");
            builder.OpenElement(261, "select");
            builder.AddAttribute(262, "class", "select");
            builder.AddAttribute(263, "value", BindConverter.FormatValue(_fixField));
            builder.AddAttribute(264, "onchange", EventCallback.Factory.CreateBinder(this, value => _fixField = value, _fixField));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(265, "option");
            builder.AddAttribute(266, "value");
            builder.AddMarkupContent(267, "Choose…");
            builder.CloseElement();
            // Only Text-kind fields can be corrected by value here. The first option's empty value
            // means no field is chosen, which FixAsync rejects.
            foreach (var field in _fields.Where(f => f.Kind == "Text"))
            {
                builder.OpenElement(268, "option");
                builder.AddAttribute(269, "value", field.Name);
                builder.AddContent(270, field.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(271, " ");
            builder.OpenElement(272, "div");
            builder.AddAttribute(273, "class", "field");
            builder.AddMarkupContent(274, "<label>Where the value is</label>");
            builder.OpenElement(275, "input");
            builder.AddAttribute(276, "class", "input");
            builder.AddAttribute(277, "maxlength", "300");
            builder.AddAttribute(278, "value", BindConverter.FormatValue(_fixFrom));
            builder.AddAttribute(279, "onchange", EventCallback.Factory.CreateBinder(this, value => _fixFrom = value, _fixFrom));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(280, " ");
            builder.OpenElement(281, "div");
            builder.AddAttribute(282, "class", "field");
            // An empty target does not blank the value: FixAsync sends it as a skip, so the
            // matching rows are left out.
            builder.AddMarkupContent(283, "<label>Change it to (empty: leave those rows out)</label>");
            builder.OpenElement(284, "input");
            builder.AddAttribute(285, "class", "input");
            builder.AddAttribute(286, "maxlength", "300");
            builder.AddAttribute(287, "value", BindConverter.FormatValue(_fixTo));
            builder.AddAttribute(288, "onchange", EventCallback.Factory.CreateBinder(this, value => _fixTo = value, _fixTo));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(289, " ");
            builder.OpenElement(290, "button");
            builder.AddAttribute(291, "class", "btn");
            builder.AddAttribute(292, "disabled", _busy is not null);
            builder.AddAttribute(293, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FixAsync));
            builder.AddContent(294, "Apply");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(295, "div");
            builder.AddAttribute(296, "class", "section-title");
            builder.AddMarkupContent(297, "<span>Column matching</span>");
            builder.OpenElement(298, "button");
            builder.AddAttribute(299, "class", "chip");
            builder.AddAttribute(300, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _showColumns = !_showColumns;
            }));
            builder.AddContent(301, _showColumns ? "Hide" : "Show");
            builder.CloseElement();
            builder.CloseElement();
            // The column card is built only while shown; toggling it needs no server call.
            if (_showColumns)
            {
                builder.OpenElement(302, "div");
                builder.AddAttribute(303, "class", "card pad");
                foreach (var column in review.Columns)
                {
                    builder.OpenElement(304, "div");
                    builder.AddAttribute(305, "class", "field");
                    // Keyed by the column index so each select stays tied to its column across
                    // re-checks.
                    builder.SetKey(column.Index);
                    builder.OpenElement(306, "label");
                    builder.AddContent(307, column.Header);
                    builder.CloseElement();
                    builder.AddMarkupContent(308, " ");
                    builder.OpenElement(309, "select");
                    builder.AddAttribute(310, "class", "select");
                    builder.AddAttribute(311, "value", column.Field ?? "");
                    builder.AddAttribute(312, "disabled", _busy is not null);
                    // A new choice is sent at once as a one-entry map from column index to field
                    // name. The Keep as extra information option sends an empty string.
                    builder.AddAttribute(313, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                        e => ApplyAsync(new BiImportChange
                        {
                            Columns = new Dictionary<int, string> { [column.Index] = e.Value?.ToString() ?? string.Empty }
                        })));
                    builder.OpenElement(314, "option");
                    builder.AddAttribute(315, "value");
                    builder.AddContent(316, "Keep as extra information");
                    builder.CloseElement();
                    foreach (var field in _fields)
                    {
                        builder.OpenElement(317, "option");
                        builder.AddAttribute(318, "value", field.Name);
                        builder.AddContent(319, field.Name);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(320, " ");
                    builder.OpenElement(321, "span");
                    builder.AddAttribute(322, "class", "hint");
                    builder.AddContent(323, string.Join(", ", column.Samples));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenElement(324, "div");
            builder.AddAttribute(325, "class", "card pad mt");
            builder.OpenElement(326, "label");
            builder.AddAttribute(327, "class", "row");
            builder.AddAttribute(328, "style", "gap:8px");
            builder.OpenElement(329, "input");
            builder.AddAttribute(330, "type", "checkbox");
            // Two-way bound to _replacePeriod, which CommitAsync passes on; Open resets it to
            // unchecked for every review.
            builder.AddAttribute(331, "checked", BindConverter.FormatValue(_replacePeriod));
            builder.AddAttribute(332, "onchange", EventCallback.Factory.CreateBinder(this, value => _replacePeriod = value, _replacePeriod));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddContent(333, " ");
            builder.AddMarkupContent(334, "<span class=\"small\">Replace the whole period: first remove earlier uploaded rows of these types between these dates</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(335, " ");
            builder.OpenElement(336, "div");
            builder.AddAttribute(337, "class", "sticky-actions");
            builder.OpenElement(338, "button");
            builder.AddAttribute(339, "class", "btn");
            builder.AddAttribute(340, "disabled", _busy is not null);
            // Discard removes the pending batch through the undo request. It leaves the review on
            // screen if that request fails.
            builder.AddAttribute(341, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DiscardAsync));
            builder.AddContent(342, "Discard");
            builder.CloseElement();
            builder.AddMarkupContent(343, " ");
            builder.OpenElement(344, "button");
            builder.AddAttribute(345, "class", "btn btn-primary");
            // Load rows is also disabled when nothing is ready, so a file with every row in error
            // or skipped cannot be committed.
            builder.AddAttribute(346, "disabled", _busy is not null || ready <= 0);
            builder.AddAttribute(347, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CommitAsync));
            builder.OpenComponent<Icon>(348);
            builder.AddComponentParameter(349, "Name", "check-circle");
            builder.CloseComponent();
            builder.AddContent(350, " Load rows");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Lists import batches with their time, status and loaded row count. Uploaded batches also
        /// get Continue while under review, or a two-tap Remove once done.
        /// </summary>
        void RenderHistory(RenderTreeBuilder builder)
        {
            // Null means the list was never loaded, and an empty list means there is nothing yet;
            // each case has its own state.
            if (_batches is null)
            {
                builder.OpenComponent<States>(351);
                builder.AddComponentParameter(352, "Mode", "loading");
                builder.AddComponentParameter(353, "Rows", 4);
                builder.CloseComponent();
                return;
            }
            if (_batches.Count == 0)
            {
                builder.OpenComponent<States>(354);
                builder.AddComponentParameter(355, "Title", "Nothing yet");
                builder.AddComponentParameter(356, "IconName", "clipboard");
                builder.CloseComponent();
                return;
            }
            builder.OpenElement(357, "div");
            builder.AddAttribute(358, "class", "card list");
            foreach (var batch in _batches)
            {
                builder.OpenElement(359, "div");
                builder.AddAttribute(360, "class", "list-item");
                builder.AddAttribute(361, "style", "cursor:default;flex-wrap:wrap");
                builder.OpenElement(362, "span");
                builder.AddAttribute(363, "class", "li-body");
                builder.OpenElement(364, "span");
                builder.AddAttribute(365, "class", "li-title");
                builder.AddAttribute(366, "style", "display:block");
                // A batch without a file name is shown as coming from the accounting books.
                builder.AddContent(367, batch.FileName ?? "Accounting books");
                builder.CloseElement();
                builder.AddMarkupContent(368, " ");
                builder.OpenElement(369, "span");
                builder.AddAttribute(370, "class", "li-sub");
                builder.AddAttribute(371, "style", "display:block;white-space:normal");
                builder.AddContent(372, batch.CreatedOn.ToLocalTime().ToString("dd MMM, h:mm tt"));
                builder.AddMarkupContent(373, " · ");
                // The Review status is shown as Being checked; other statuses print as they come.
                builder.AddContent(374, batch.Status == "Review" ? "Being checked" : batch.Status);
                builder.AddMarkupContent(375, " · ");
                builder.AddContent(376, batch.RowsLoaded.ToString("N0"));
                builder.AddContent(377, " rows");
                builder.CloseElement();
                builder.CloseElement();
                // Only UPLOAD batches get actions, and only when uploads are allowed.
                if (_canUpload && batch.DataSource == "UPLOAD" && batch.Status == "Review")
                {
                    builder.OpenElement(378, "button");
                    builder.AddAttribute(379, "class", "chip");
                    builder.AddAttribute(380, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ContinueAsync(batch)));
                    builder.AddContent(381, "Continue");
                    builder.CloseElement();
                }
                if (_canUpload && batch.DataSource == "UPLOAD" && batch.Status == "Done")
                {
                    // The row whose BatchId matches _confirm shows the armed chip, and tapping it
                    // runs UndoAsync. Any other row shows Remove, which arms that row. Because
                    // _confirm holds a single id, arming one row disarms the one armed before.
                    if (_confirm == batch.BatchId)
                    {
                        builder.OpenElement(382, "button");
                        builder.AddAttribute(383, "class", "chip active");
                        builder.AddAttribute(384, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UndoAsync(batch)));
                        builder.AddContent(385, "Tap to remove");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(386, "button");
                        builder.AddAttribute(387, "class", "chip");
                        builder.AddAttribute(388, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            _confirm = batch.BatchId;
                        }));
                        builder.AddContent(389, "Remove");
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        #endregion
        #region Methods

        /// <summary>
        /// Loads data after the first render only, so the page can paint its skeleton first. The
        /// status is fetched before the rules request. The explicit StateHasChanged is needed
        /// because this is not an event handler, so Blazor would not re-render on its own.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
            {
                return;
            }
            await LoadStatusAsync();
            var rules = await Data.GetRulesAsync();
            // Only whether the rules request succeeded is used here; its data is not read.
            _canUpload = rules.Success;
            StateHasChanged();
        }

        /// <summary>Pulls the error off a failed call.</summary>
        T? Take<T>(ApiResult<T> result)
        {
            // On success it returns Data. Otherwise it stores Message in _error for the banner and
            // returns default, which is null for reference types. This is why callers write
            // Take(x) ?? current, keeping what was shown before a failed reload.
            if (result.Success)
            {
                return result.Data;
            }
            _error = result.Message;
            return default;
        }

        /// <summary>Runs one action with a message in place of buttons; a second press is ignored.</summary>
        async Task WorkAsync(string message, Func<Task> work)
        {
            // A press while another action runs returns at once, so a double tap never sends a
            // request twice.
            if (_busy is not null)
            {
                return;
            }
            _busy = message;
            _error = null;
            // Re-renders before the await so the spinner message and disabled buttons appear while
            // the work runs.
            StateHasChanged();
            try
            {
                await work();
            }
            finally
            {
                // Cleared in finally so an exception does not leave the page stuck busy. The final
                // re-render comes from the event callback that started the action, which
                // re-renders the component once the returned task completes.
                _busy = null;
            }
        }

        /// <summary>
        /// Tab switching is not routed through WorkAsync, so it works while an action runs. It
        /// clears the error and disarms any pending removal. Status and history reload on every
        /// visit, while the upload tab loads nothing, so a review in progress is still shown on
        /// return.
        /// </summary>
        async Task ShowAsync(string tab)
        {
            _tab = tab;
            _error = null;
            _confirm = 0;
            if (tab == "status")
            {
                await LoadStatusAsync();
            }
            if (tab == "history")
            {
                var result = await Data.GetBatchesAsync();
                // A failed reload keeps the previous list rather than blanking it.
                _batches = Take(result) ?? _batches;
            }
        }

        async Task LoadStatusAsync()
        {
            var result = await Data.GetStatusAsync();
            // On failure the previous status stays on screen and the error banner explains.
            _status = Take(result) ?? _status;
        }

        /// <summary>
        /// Asks for the books to be copied again. The returned status replaces the current one
        /// directly, so no separate status reload is needed.
        /// </summary>
        Task RefreshAsync() => WorkAsync("Copying your books…", async () =>
        {
            var result = await Data.RefreshAsync();
            if (Take(result) is { } status)
            {
                _status = status;
                Toasts.Success("Data refreshed.");
            }
        });

        /// <summary>Fetches the sample file for the chosen format and hands it to the share service.</summary>
        Task ShareTemplateAsync() => WorkAsync("Preparing the sample…", async () =>
        {
            // The template is requested for the current format and shared under a file name
            // matching that format. A null file and a false result from the share service both end
            // in the same error.
            var file = await Data.GetTemplateAsync(_format);
            var saved = file is not null
                        && await Share.ShareFileAsync(file, _format == "B" ? "Insights_AccountData.csv" : "Insights_BusinessData.csv", "Sample file");
            if (!saved)
            {
                _error = "The sample file could not be shared.";
            }
        });

        /// <summary>Reads the chosen file and sends its bytes with the choices as text.</summary>
        Task UploadAsync(InputFileChangeEventArgs e) => WorkAsync("Reading and checking the file…", async () =>
        {
            // The key is bumped before any check, so the picker resets whether the file is
            // accepted or rejected.
            var file = e.File;
            _inputKey++;
            // 52,428,800 bytes is 50 MB; larger files are refused before reading.
            if (file.Size > 52_428_800)
            {
                _error = "The file is larger than " + 50 + " MB. Split it by period.";
                return;
            }
            // The extension check is case-insensitive, so .CSV and .XLSX pass too.
            var extension = Path.GetExtension(file.Name).ToLowerInvariant();
            if (extension != ".csv" && extension != ".xlsx")
            {
                _error = "Choose a .csv or .xlsx file.";
                return;
            }
            // The file is copied whole into memory. OpenReadStream is given the same 50 MB
            // ceiling, since its default limit is much smaller and would throw on larger files.
            using var memory = new MemoryStream();
            await using (var read = file.OpenReadStream(52_428_800))
            {
                await read.CopyToAsync(memory);
            }
            // The bytes are copied out so a fresh stream, positioned at the start, can be handed
            // to the upload call.
            var bytes = memory.ToArray();
            // Fields are loaded for the chosen format before the upload, so the review's column
            // and correction lists are ready when it opens. A failure leaves an empty list and
            // sets the error.
            var fields = await Data.GetFieldsAsync(_format);
            _fields = Take(fields) ?? [];
            // The original file name goes along with the format and fallback type.
            var result = await Data.UploadAsync(new MemoryStream(bytes), file.Name, _format, _type);
            if (Take(result) is { } review)
            {
                Open(review);
            }
        });

        /// <summary>Puts a checked file on screen and clears what the last one left behind.</summary>
        void Open(BiImportReview review)
        {
            // Resets the per-file choices so nothing from an earlier review, such as the replace
            // option or a half-typed correction, carries over.
            _review = review;
            _replacePeriod = _showColumns = false;
            _fixField = _fixFrom = _fixTo = "";
        }

        /// <summary>
        /// Sends one change for the review's batch and swaps in the review that comes back. On
        /// failure the old review stays and the error shows. Callers use this only while a review
        /// is open, since the batch id is read from _review.
        /// </summary>
        Task ApplyAsync(BiImportChange change) => WorkAsync("Checking again…", async () =>
        {
            var result = await Data.ChangeAsync(_review!.BatchId, change);
            if (Take(result) is { } review)
            {
                _review = review;
            }
        });

        /// <summary>
        /// Both typed values are trimmed before use, so a target made only of spaces counts as
        /// blank, and the value sent is the trimmed one.
        /// </summary>
        async Task FixAsync()
        {
            // A field must be chosen, and the search value must still have text after trimming.
            if (_fixField.Length == 0 || _fixFrom.Trim().Length == 0)
            {
                _error = "Choose the field and type the value.";
                return;
            }
            //blank in "change it to" leaves those rows out instead of calling it anything
            var skip = _fixTo.Trim().Length == 0;
            var fix = new BiValueFix(_fixField, _fixFrom.Trim(), _fixTo.Trim());
            await ApplyAsync(skip ? new BiImportChange { Skips = [fix] } : new BiImportChange { Fixes = [fix] });
            // _error is null only when ApplyAsync finished without a failure. The typed values are
            // therefore cleared only after a successful change and kept for a retry otherwise.
            if (_error is null)
            {
                _fixFrom = _fixTo = "";
            }
        }

        /// <summary>Merges the differently-written spellings into the suggested one and checks again.</summary>
        Task MergeAsync(BiImportSameName same) => ApplyAsync(new BiImportChange
        {
            Fixes = same.Spellings.Where(s => s != same.Suggested)
                        .Select(s => new BiValueFix(same.Field, s, same.Suggested)).ToList()
        });

        /// <summary>
        /// Loads the review's rows, passing whether the period should be replaced first. On success
        /// the review closes, a toast reports the loaded count and the page switches to a refreshed
        /// history.
        /// </summary>
        Task CommitAsync() => WorkAsync("Loading the rows…", async () =>
        {
            var result = await Data.CommitAsync(_review!.BatchId, _replacePeriod);
            if (Take(result) is not { } batch)
            {
                return;
            }
            // Clearing _review means a later visit to the upload tab shows the empty file form.
            _review = null;
            Toasts.Success($"{batch.RowsLoaded:N0} rows loaded.");
            _tab = "history";
            var batches = await Data.GetBatchesAsync();
            _batches = Take(batches) ?? _batches;
        });

        Task DiscardAsync() => WorkAsync("Discarding…", async () =>
        {
            // Discarding uses the same undo request as removing a loaded upload, keyed by the
            // review's batch.
            var result = await Data.UndoAsync(_review!.BatchId);
            if (Take(result) is not null)
            {
                _review = null;
            }
        });

        /// <summary>Opens an upload that stopped before it was loaded and carries on from there.</summary>
        Task ContinueAsync(BiImportBatchItem batch) => WorkAsync("Opening…", async () =>
        {
            // Fields are loaded for the batch's own format, which may differ from the one
            // currently selected on the form.
            var fields = await Data.GetFieldsAsync(batch.Format);
            _fields = Take(fields) ?? [];
            var result = await Data.GetReviewAsync(batch.BatchId);
            if (Take(result) is { } review)
            {
                _tab = "upload";
                // The form format is set from the review, so the type list and sample file match
                // the resumed file once it is closed.
                _format = review.Format;
                Open(review);
            }
        });

        /// <summary>Removes a loaded upload and reloads the history.</summary>
        Task UndoAsync(BiImportBatchItem batch) => WorkAsync("Removing the rows…", async () =>
        {
            // Disarms the row first, so the chip returns to Remove whatever the outcome.
            _confirm = 0;
            var result = await Data.UndoAsync(batch.BatchId);
            // A failed removal stops here, leaving the list as it was and the error in the banner.
            if (Take(result) is null)
            {
                return;
            }
            Toasts.Success("Upload removed.");
            var batches = await Data.GetBatchesAsync();
            _batches = Take(batches) ?? _batches;
        });

        /// <summary>
        /// Turns the source codes used in status kinds into readable names; any other code is shown
        /// as it is.
        /// </summary>
        static string SourceName(string source) => source switch
        {
            "LIVE" => "Accounting",
            "UPLOAD" => "Uploaded",
            "MANUAL" => "Typed in Insights",
            _ => source,
        };

        /// <summary>
        /// A missing start date gives a dash. A missing end date falls back to the start, so such a
        /// span shows the same date twice.
        /// </summary>
        static string Period(DateOnly? from, DateOnly? to)
            => from is null ? "–" : Fmt.Date(from) + " – " + Fmt.Date(to ?? from.Value);
        #endregion
    }
}
