/*
 * Shows delivery challans in two modes picked by the route: with no Id it searches dispatches and
 * lists them, each linking to its challan; with an Id it loads that dispatch's challan, shows it
 * as a printable sheet and adds an editor for its items. OnParametersSetAsync loads either the
 * list or the challan through the inherited Run and Api helpers. Adding, removing or changing an
 * item edits challan.Items in place and clears the saved flag. SaveAsync sends the whole item list
 * and replaces the challan with the server's reply. Printing stays disabled until the items are
 * saved.
 */
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI.Components;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace GalvoTro.Accounting.Trade.UI.Pages;

/// <summary>The delivery challan - which items went out, and on what parcels.</summary>
[Route("/trade/challan")]
[Route("/trade/challan/{Id:int}")]
public class Challan : TradeScreen
{
  /// <summary>The dispatch whose challan this is.</summary>
  [Parameter]
  public int? Id { get; set; }

  /// <summary>
  /// Used only by PrintAsync, to call the browser's print function.
  /// </summary>
  [Inject] private IJSRuntime JS { get; set; } = default!;

  /// <summary>
  /// Bound to the search box; ListAsync trims and URL-escapes it before sending.
  /// </summary>
  string search = "";

  /// <summary>
  /// Null until a search returns, so neither the table nor the "No dispatch found" message shows
  /// before then.
  /// </summary>
  List<DispatchPickDto>? list;
  /// <summary>
  /// The loaded challan; its Items list is what the editor changes and what SaveAsync sends.
  /// </summary>
  ChallanDto? challan;
  /// <summary>
  /// Captured from the product lookup so that Add can clear it after each pick.
  /// </summary>
  Lookup? productBox;
  /// <summary>
  /// True when the items on screen match the server's copy. Every edit clears it, while loading or
  /// saving sets it. It controls the Print button and the "Save the items first" hint.
  /// </summary>
  bool saved;

  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenComponent<PageTitle>(0);
    builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "Delivery challan")));
    builder.CloseComponent();

    builder.OpenComponent<TradePage>(3);
    builder.AddComponentParameter(4, "Title", "Delivery challan");
    builder.AddComponentParameter(5, "Subtitle", "Items and parcels on a dispatch, with LR and transport");
    // On a challan the back link returns to the list; on the list it returns to the trade home.
    builder.AddComponentParameter(6, "Back", Id is null ? "/trade" : "/trade/challan");
    builder.AddComponentParameter(7, "Error", Error);
    builder.AddComponentParameter(8, "Notice", Notice);
    builder.AddComponentParameter(9, "Loading", Busy);
    builder.AddAttribute(10, "ChildContent", (RenderFragment)(b =>
    {
      // When there is an Id but the challan is still loading or failed to load, the content stays
      // empty and TradePage shows its loading or error state.
      if(Id is null) RenderList(b);
      else if(challan is not null) RenderChallan(b, challan);
    }));
    builder.CloseComponent();
  }

  void RenderList(RenderTreeBuilder b)
  {
    b.OpenElement(0, "section");
    b.AddAttribute(1, "class", "tr-card");

    b.OpenElement(2, "div");
    b.AddAttribute(3, "class", "tr-row");

    b.OpenElement(4, "label");
    b.AddContent(5, "Search ");
    b.OpenElement(6, "input");
    b.AddAttribute(7, "placeholder", "Dispatch no., customer or LR");
    b.AddAttribute(8, "value", BindConverter.FormatValue(search));
    // The binder updates search only on change; the search itself runs when Find is clicked.
    b.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, v => search = v, search));
    b.SetUpdatesAttributeName("value");
    b.CloseElement();
    b.CloseElement();

    b.OpenElement(10, "button");
    b.AddAttribute(11, "class", "tr-btn");
    b.AddAttribute(12, "disabled", Busy);
    b.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ListAsync));
    b.AddContent(14, "Find");
    b.CloseElement();

    b.AddMarkupContent(15, "<a class=\"tr-btn\" href=\"/sales/dispatches/create\">New dispatch (web)</a>");
    b.CloseElement();

    // An empty result gets a message; a null list (no search done yet) gets nothing.
    if(list is { Count: 0 })
    {
      b.AddMarkupContent(16, "<div class=\"tr-muted\">No dispatch found. Create one from the sales order.</div>");
    }
    else if(list is not null)
    {
      b.OpenElement(17, "div");
      b.AddAttribute(18, "class", "tr-scroll");
      b.OpenElement(19, "table");
      b.AddMarkupContent(20, "<thead><tr><th>No.</th><th>Date</th><th>Customer</th><th>Status</th><th class=\"tr-num\">Items</th></tr></thead>");
      b.OpenElement(21, "tbody");

      foreach(var i in list)
      {
        b.OpenElement(22, "tr");

        b.OpenElement(23, "td");
        b.OpenElement(24, "a");
        // Following this link comes back to this page with an Id, and OnParametersSetAsync then
        // loads the challan.
        b.AddAttribute(25, "href", "/trade/challan/" + i.Id);
        b.AddContent(26, i.DocumentNo);
        b.CloseElement();
        b.CloseElement();

        b.OpenElement(27, "td");
        b.AddContent(28, TradeFormat.Date(i.DocumentDate));
        b.CloseElement();

        b.OpenElement(29, "td");
        b.AddContent(30, i.CustomerName);
        b.CloseElement();

        b.OpenElement(31, "td");
        b.AddContent(32, i.Status);
        b.CloseElement();

        b.OpenElement(33, "td");
        b.AddAttribute(34, "class", "tr-num");
        b.AddContent(35, i.Items);
        b.CloseElement();

        b.CloseElement();
      }

      b.CloseElement();
      b.CloseElement();
      b.CloseElement();
    }

    b.CloseElement();
  }

  /// <summary>
  /// Renders the printable challan first (classes tr-print, id challan-print), then the controls
  /// marked tr-noprint: the Print button and the item editor.
  /// </summary>
  void RenderChallan(RenderTreeBuilder b, ChallanDto c)
  {
    // The printable challan.
    b.OpenElement(0, "section");
    b.AddAttribute(1, "class", "tr-card tr-print");
    b.AddAttribute(2, "id", "challan-print");

    b.OpenElement(3, "div");
    b.AddAttribute(4, "class", "tr-row tr-between");

    b.OpenElement(5, "div");
    b.OpenElement(6, "b");
    b.AddContent(7, c.CompanyName);
    b.CloseElement();
    if(c.CompanyGstin is not null)
    {
      b.OpenElement(8, "div");
      b.AddContent(9, "GSTIN ");
      b.AddContent(10, c.CompanyGstin);
      b.CloseElement();
    }
    b.CloseElement();

    b.OpenElement(11, "div");
    b.AddAttribute(12, "class", "tr-right");
    b.OpenElement(13, "b");
    b.AddContent(14, "DELIVERY CHALLAN ");
    b.AddContent(15, c.DocumentNo);
    b.CloseElement();
    b.OpenElement(16, "div");
    b.AddContent(17, TradeFormat.Date(c.DocumentDate));
    b.CloseElement();
    if(c.OrderNo is not null)
    {
      b.OpenElement(18, "div");
      b.AddContent(19, "Order ");
      b.AddContent(20, c.OrderNo);
      b.CloseElement();
    }
    b.CloseElement();

    b.CloseElement();

    b.OpenElement(21, "div");
    b.AddAttribute(22, "class", "tr-grid");

    b.OpenElement(23, "div");
    b.AddMarkupContent(24, "<span class=\"tr-muted\">To</span>");
    b.OpenElement(25, "div");
    b.OpenElement(26, "b");
    b.AddContent(27, c.CustomerName);
    b.CloseElement();
    b.CloseElement();
    b.OpenElement(28, "div");
    b.AddContent(29, c.ShippingAddress);
    b.CloseElement();
    if(c.CustomerGstin is not null)
    {
      b.OpenElement(30, "div");
      b.AddContent(31, "GSTIN ");
      b.AddContent(32, c.CustomerGstin);
      b.CloseElement();
    }
    b.OpenElement(33, "div");
    b.AddContent(34, c.CustomerPhone);
    b.CloseElement();
    b.CloseElement();

    b.OpenElement(35, "div");
    b.AddMarkupContent(36, "<span class=\"tr-muted\">Transport</span>");
    b.OpenElement(37, "div");
    b.AddContent(38, c.Transporter);
    b.CloseElement();
    b.OpenElement(39, "div");
    b.AddContent(40, "Vehicle ");
    b.AddContent(41, c.VehicleNo);
    b.CloseElement();
    b.OpenElement(42, "div");
    b.AddContent(43, "LR no. ");
    b.AddContent(44, c.LrNo);
    b.CloseElement();
    b.OpenElement(45, "div");
    b.AddContent(46, "E-way bill ");
    b.AddContent(47, c.EwayBillNo);
    b.CloseElement();
    b.CloseElement();

    b.CloseElement();

    b.OpenElement(48, "div");
    b.AddAttribute(49, "class", "tr-scroll");
    b.OpenElement(50, "table");
    b.AddMarkupContent(51, "<thead><tr><th>#</th><th>Item</th><th class=\"tr-num\">Quantity</th><th>Unit</th><th>Parcels</th></tr></thead>");
    b.OpenElement(52, "tbody");

    for(var n = 0; n < c.Items.Count; n++)
    {
      var row = c.Items[n];

      b.OpenElement(53, "tr");

      b.OpenElement(54, "td");
      // Rows are numbered from 1, so the first item shows 1.
      b.AddContent(55, n + 1);
      b.CloseElement();

      b.OpenElement(56, "td");
      b.AddAttribute(57, "class", "tr-wrap");
      // A line's own description is shown when present; otherwise the product name.
      b.AddContent(58, row.Description ?? row.ProductName);
      b.CloseElement();

      b.OpenElement(59, "td");
      b.AddAttribute(60, "class", "tr-num");
      b.AddContent(61, TradeFormat.Qty(row.Quantity));
      b.CloseElement();

      b.OpenElement(62, "td");
      b.AddContent(63, row.Unit);
      b.CloseElement();

      b.OpenElement(64, "td");
      b.AddContent(65, row.Packages);
      b.CloseElement();

      b.CloseElement();
    }

    b.CloseElement();
    b.CloseElement();
    b.CloseElement();

    if(c.Notes is not null)
    {
      b.OpenElement(66, "p");
      b.AddContent(67, c.Notes);
      b.CloseElement();
    }

    b.OpenElement(68, "div");
    b.AddAttribute(69, "class", "tr-row tr-between tr-sign");
    b.AddMarkupContent(70, "<span>Received by (sign)</span>");
    b.OpenElement(71, "span");
    b.AddContent(72, "For ");
    b.AddContent(73, c.CompanyName);
    b.CloseElement();
    b.CloseElement();

    b.CloseElement();

    // Print, only once the items are saved.
    b.OpenElement(74, "div");
    b.AddAttribute(75, "class", "tr-row tr-noprint");
    b.OpenElement(76, "button");
    b.AddAttribute(77, "class", "tr-btn tr-primary");
    // The button is disabled while edits are unsaved or the challan has no items. For example,
    // removing the last item both empties the list and clears saved.
    b.AddAttribute(78, "disabled", !saved || c.Items.Count == 0);
    b.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintAsync));
    b.AddContent(80, "Print challan");
    b.CloseElement();
    if(!saved)
    {
      b.AddMarkupContent(81, "<span class=\"tr-muted\">Save the items first.</span>");
    }
    b.CloseElement();

    // Editing the items.
    b.OpenElement(82, "section");
    b.AddAttribute(83, "class", "tr-card tr-noprint");
    b.AddMarkupContent(84, "<h2>Items on this challan</h2>");

    // Each pass declares its own item variable, so the change and remove handlers built here act
    // on that row's item.
    for(var n = 0; n < c.Items.Count; n++)
    {
      var item = c.Items[n];

      b.OpenElement(85, "div");
      b.AddAttribute(86, "class", "tr-grid");
      // Keying the row by its item object keeps each row's elements with that item, so removing
      // one row does not move typed values onto the rows after it.
      b.SetKey(item);

      b.OpenElement(87, "div");
      b.OpenElement(88, "b");
      b.AddContent(89, item.ProductName);
      b.CloseElement();
      // The ordered and earlier-sent figures appear only when the line carries an ordered
      // quantity; a missing SentEarlier shows as 0.
      if(item.Ordered is decimal ordered)
      {
        b.OpenElement(90, "div");
        b.AddAttribute(91, "class", "tr-muted");
        b.AddContent(92, "Ordered ");
        b.AddContent(93, TradeFormat.Qty(ordered));
        b.AddContent(94, ", sent earlier ");
        b.AddContent(95, TradeFormat.Qty(item.SentEarlier.GetValueOrDefault()));
        b.CloseElement();
      }
      b.CloseElement();

      b.OpenElement(96, "label");
      b.AddContent(97, "Quantity (");
      b.AddContent(98, item.Unit);
      b.AddContent(99, ") ");
      b.OpenElement(100, "input");
      b.AddAttribute(101, "type", "number");
      b.AddAttribute(102, "min", "0");
      b.AddAttribute(103, "step", "any");
      // Invariant culture keeps a dot as the decimal separator, which a number input expects,
      // whatever the current culture is.
      b.AddAttribute(104, "value", BindConverter.FormatValue(item.Quantity, CultureInfo.InvariantCulture));
      b.AddAttribute(105, "onchange", EventCallback.Factory.CreateBinder(this, v =>
      {
        item.Quantity = v;
        saved = false;
      }, item.Quantity, CultureInfo.InvariantCulture));
      b.SetUpdatesAttributeName("value");
      b.CloseElement();
      b.CloseElement();

      b.OpenElement(106, "label");
      b.AddContent(107, "Parcels ");
      b.OpenElement(108, "input");
      b.AddAttribute(109, "maxlength", "100");
      b.AddAttribute(110, "placeholder", "2 cartons, 1 bale");
      b.AddAttribute(111, "value", BindConverter.FormatValue(item.Packages));
      b.AddAttribute(112, "onchange", EventCallback.Factory.CreateBinder(this, v =>
      {
        item.Packages = v;
        saved = false;
      }, item.Packages));
      b.SetUpdatesAttributeName("value");
      b.CloseElement();
      b.CloseElement();

      b.OpenElement(113, "div");
      b.AddAttribute(114, "class", "tr-row");
      b.OpenElement(115, "button");
      b.AddAttribute(116, "type", "button");
      b.AddAttribute(117, "class", "tr-btn tr-small tr-danger");
      b.AddAttribute(118, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(item)));
      b.AddContent(119, "Remove");
      b.CloseElement();
      b.CloseElement();

      b.CloseElement();
    }

    // Lets the user search products; a pick goes to Add as a Lookup.Item.
    b.OpenComponent<Lookup>(120);
    b.AddComponentParameter(121, "Label", "Add an item");
    b.AddComponentParameter(122, "Url", "api/CommercialMasters/products");
    b.AddComponentParameter(123, "NameField", "productName");
    b.AddComponentParameter(124, "CodeField", "productCode");
    b.AddComponentParameter(125, "Picked", EventCallback.Factory.Create<Lookup.Item>(this, Add));
    b.AddComponentReferenceCapture(126, r => productBox = (Lookup)r);
    b.CloseComponent();

    b.OpenElement(127, "button");
    b.AddAttribute(128, "class", "tr-btn tr-primary");
    b.AddAttribute(129, "disabled", Busy);
    b.AddAttribute(130, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
    b.AddContent(131, "Save items");
    b.CloseElement();

    b.CloseElement();
  }

  /// <summary>
  /// Resets challan first, so moving to another Id or back to the list never shows the previous
  /// challan while the new data loads.
  /// </summary>
  protected override async Task OnParametersSetAsync()
  {
    challan = null;

    if(Id is int id)
    {
      challan = await Run(() => Api.GetAsync<ChallanDto>($"api/trade/dispatches/{id}/challan"));

      // The challan reads from the saved items, so it is saved already.
      saved = challan is { Items.Count: > 0 } && (await Api.GetAsync<List<DispatchPickDto>>("api/trade/dispatches?search=" + Uri.EscapeDataString(challan.DocumentNo)))
        .Data?.FirstOrDefault(d => d.Id == id)?.Items is > 0;
    }
    else await ListAsync();
  }

  /// <summary>
  /// Replaces list with the search result; the list renders after the call returns.
  /// </summary>
  async Task ListAsync()
  {
    list = await Run(() => Api.GetAsync<List<DispatchPickDto>>(
      "api/trade/dispatches?search=" + Uri.EscapeDataString(search.Trim())));
  }

  /// <summary>
  /// Ignores an empty pick, or a pick made before a challan is loaded. A new line starts with
  /// quantity 1 and marks the items unsaved.
  /// </summary>
  void Add(Lookup.Item? p)
  {
    if(p is null || challan is null) return;

    challan.Items.Add(new DispatchItemDto { ProductId = p.Id, ProductName = p.Name, Quantity = 1 });
    saved = false;
    productBox?.Clear();
  }

  void Remove(DispatchItemDto item)
  {
    // Removes by reference, so only this exact line goes, even if another line has the same
    // product. The editor that calls this renders only when a challan is loaded.
    challan!.Items.Remove(item);
    saved = false;
  }

  /// <summary>
  /// Sends the full current item list to replace the dispatch's items, with "Items saved." as the
  /// message passed to Run.
  /// </summary>
  async Task SaveAsync()
  {
    var r = await Run(
      () => Api.PutAsync<ChallanDto>($"api/trade/dispatches/{Id}/items", new SaveDispatchItemsRequest { Items = challan!.Items }),
      "Items saved.");

    // A null result leaves the edited items and the unsaved state as they were.
    if(r is null) return;

    // The server's reply becomes the challan on screen, so the printable part shows the stored
    // items.
    challan = r;
    saved = true;
  }

  /// <summary>
  /// Calls the browser's print through JS interop; the tr-print and tr-noprint classes set what
  /// ends up on paper.
  /// </summary>
  async Task PrintAsync()
  {
    try
    {
      await JS.InvokeVoidAsync("print");
    }
    catch(JSException)
    {
      // A JSException from the print call shows a message through Error and does not throw.
      Error = "Printing is not available on this device. Open this challan on the computer to print it.";
    }
  }
}
