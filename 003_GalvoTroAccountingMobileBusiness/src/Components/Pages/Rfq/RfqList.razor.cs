/*
 * Shows a page of RFQs fetched through the quotation service, built directly as a render tree. On
 * first initialization, and again on each refresh or retry tap, LoadAsync clears the error, raises
 * the loading flag and requests the list, then stores either the returned items or an error
 * message. BuildRenderTree reads those three fields to pick one of four bodies: a loading
 * placeholder, an error with retry, an empty-state card with a create link, or a list of tappable
 * rows that open the RFQ at its id route. The floating New button sits outside that choice, so it
 * is rendered in every state.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Rfq;

/// <summary>RFQs — your outgoing enquiries to suppliers. Tap one to see how the quotes came back and compare them.</summary>
[Route("/rfqs")]
public class RfqList : ComponentBase
{
    [Inject]
    private NavigationManager Nav { get; set; }

    [Inject]
    private IQuotationHttpService Api { get; set; }

    /// <summary>
    /// Replaced as a whole by each successful load; after a failed load the old items stay in
    /// memory but are hidden because the error branch wins.
    /// </summary>
    private List<GalvoTro.Accounting.Model.DTOs.Quotation.RfqListItem> _items = new();

    /// <summary>
    /// Starts true so the first render, which happens before the initial load finishes, shows the
    /// placeholder rather than the empty-state card.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Null means the last load succeeded; it is only shown when not loading.
    /// </summary>
    private string _error;

    /// <summary>
    /// Each sequence number is a fixed literal tied to its place in this method so the diff can
    /// match frames between renders; every list row reuses the same numbers within the loop.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "RFQ & Compare")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        builder.AddComponentParameter(7, "Title", "RFQ & Compare");
        builder.AddComponentParameter(8, "Subtitle", "Ask several vendors, pick the best");
        builder.AddComponentParameter(9, "BackHref", "/purchases");
        builder.AddAttribute(10, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenElement(11, "button");
            actions.AddAttribute(12, "class", "icon-btn");
            actions.AddAttribute(13, "aria-label", "Refresh");
            // An EventCallback bound to this component re-renders when the handler yields and
            // again when it completes, so the placeholder shows during a refresh and the new list
            // afterwards.
            actions.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            actions.OpenComponent<Icon>(15);
            actions.AddComponentParameter(16, "Name", "refresh");
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();

        // Check order matters: loading outranks error, and error outranks the empty state.
        if (_loading)
        {
            builder.OpenComponent<States>(17);
            builder.AddComponentParameter(18, "Mode", "loading");
            builder.AddComponentParameter(19, "Rows", 3);
            builder.CloseComponent();
        }
        else if (_error != null)
        {
            builder.OpenComponent<States>(20);
            builder.AddComponentParameter(21, "Mode", "error");
            builder.AddComponentParameter(22, "Message", _error);
            // Retry reruns the same load, which clears the message before fetching.
            builder.AddComponentParameter(23, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else if (_items.Count == 0)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "card");
            builder.OpenComponent<States>(26);
            builder.AddComponentParameter(27, "Title", "No RFQs yet");
            builder.AddComponentParameter(28, "Message", "Create an RFQ with the items you need and the vendors to ask. Then scan their quotes and compare.");
            builder.AddComponentParameter(29, "IconName", "clipboard");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(empty =>
            {
                empty.OpenElement(31, "a");
                empty.AddAttribute(32, "class", "btn btn-primary");
                empty.AddAttribute(33, "href", "/rfq/new");
                empty.OpenComponent<Icon>(34);
                empty.AddComponentParameter(35, "Name", "plus");
                empty.CloseComponent();
                empty.AddContent(36, " New RFQ");
                empty.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "card list");

            foreach (var r in _items)
            {
                builder.OpenElement(39, "button");
                builder.AddAttribute(40, "class", "list-item");
                // A C# foreach gives each iteration its own r, so every row's lambda navigates to
                // that row's own Id.
                builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo($"/rfq/{r.Id}")));

                builder.OpenElement(42, "span");
                builder.AddAttribute(43, "class", "avatar " + Fmt.StatusClass(r.Status));
                builder.OpenComponent<Icon>(44);
                builder.AddComponentParameter(45, "Name", "clipboard");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(46, "\r\n                    ");

                builder.OpenElement(47, "span");
                builder.AddAttribute(48, "class", "li-body");

                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "class", "li-title");
                builder.AddAttribute(51, "style", "display:block");
                // A blank title falls back to the document number; for example, a Title of " "
                // shows DocumentNo here as well as in the subtitle below.
                builder.AddContent(52, string.IsNullOrWhiteSpace(r.Title) ? r.DocumentNo : r.Title);
                builder.CloseElement();
                builder.AddMarkupContent(53, "\r\n                        ");

                builder.OpenElement(54, "span");
                builder.AddAttribute(55, "class", "li-sub");
                builder.AddAttribute(56, "style", "display:block");
                builder.AddContent(57, r.DocumentNo);
                builder.AddMarkupContent(58, " · ");
                builder.AddContent(59, r.ItemCount);
                builder.AddContent(60, " item");
                // The suffix makes "1 item" but "0 items" or "3 items".
                builder.AddContent(61, r.ItemCount == 1 ? "" : "s");
                builder.AddMarkupContent(62, " · ");
                // Rendered as received over asked, e.g. QuotesReceived 2 and VendorCount 3 give
                // "2/3 quotes".
                builder.AddContent(63, r.QuotesReceived);
                builder.AddContent(64, "/");
                builder.AddContent(65, r.VendorCount);
                builder.AddContent(66, " quotes");
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(67, "\r\n                    ");

                builder.OpenElement(68, "span");
                builder.AddAttribute(69, "class", "li-trail");
                builder.OpenElement(70, "span");
                builder.AddAttribute(71, "class", "badge " + Fmt.StatusClass(r.Status));
                builder.AddContent(72, r.Status);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.OpenElement(73, "button");
        builder.AddAttribute(74, "class", "fab");
        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/rfq/new")));
        builder.OpenComponent<Icon>(76);
        builder.AddComponentParameter(77, "Name", "plus");
        builder.CloseComponent();
        builder.AddContent(78, " New");
        builder.CloseElement();

        builder.CloseElement();
    }

    private async Task LoadAsync()
    {
        _loading = true;

        _error = null;

        // A single request with the arguments null, 1 and 50; no further calls are made for later
        // results.
        var res = await Api.ListRfqsAsync(null, 1, 50);

        if (!res.Success)
        {
            // Falls back to a fixed message when the service reports failure without a usable
            // message.
            _error = string.IsNullOrWhiteSpace(res.Message) ? "Could not load the RFQs." : res.Message;
        }
        else
        {
            _items = res.Data;
        }

        // Cleared after either branch, so the next render shows the error or the list.
        _loading = false;
    }

    protected override async Task OnInitializedAsync()
    {
        // The framework renders once when this await yields and again after it completes, picking
        // up the loaded fields.
        await LoadAsync();
    }
}
