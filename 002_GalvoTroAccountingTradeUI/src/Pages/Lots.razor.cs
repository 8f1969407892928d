/*
 * A Blazor page at /trade/lots that builds its markup by hand in BuildRenderTree and shows three
 * independent panels: a trace by serial or lot number, a filtered lot stock table and a
 * per-variant stock summary. Each panel has a button whose handler calls the trade API through Run
 * and stores the returned list in a field, and the next render reads that field. A null list means
 * the panel has never been loaded, so it shows nothing. An empty list shows a "nothing found"
 * style message instead of a table. Error, Notice and Busy are passed through to the TradePage
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI.Components;

namespace GalvoTro.Accounting.Trade.UI.Pages
{
	// Lot stock, warranty trace and variant stock.
	[Route("/trade/lots")]
	public class Lots : TradeScreen
	{
		/// <summary>
		/// This is recomputed from the local clock on each access, so the warranty and expiry
		/// checks always compare against the current date.
		/// </summary>
		private static DateOnly Today => DateOnly.FromDateTime(System.DateTime.Today);

		/// <summary>
		/// Each result list stays null until its button is first pressed, and the render code
		/// treats null differently from an empty list.
		/// </summary>
		private List<TraceDto>? traces;
		private List<LotRowDto>? lots;
		private List<VariantStockDto>? variants;
		/// <summary>
		/// These two strings are bound to inputs through onchange, so they only update when the
		/// browser commits the edit, for example on blur or Enter.
		/// </summary>
		private string number = "";
		private string search = "";
		/// <summary>
		/// Null means no expiry filter, and LoadAsync then leaves the expiringInDays parameter out
		/// of the request.
		/// </summary>
		private int? days;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The sequence numbers are fixed per source position so the renderer can diff frames,
			// and reusing the same numbers inside loops is expected.
			builder.OpenComponent<PageTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Lots, serials and variants")));
			builder.CloseComponent();
			builder.AddMarkupContent(3, "\n\n");
			builder.OpenComponent<TradePage>(4);
			builder.AddComponentParameter(5, "Title", "Lots, serials and variants");
			builder.AddComponentParameter(6, "Subtitle", "Lot stock goes down when a bill is posted to stock; the oldest expiry goes first.");
			builder.AddComponentParameter(7, "Error", Error);
			builder.AddComponentParameter(8, "Notice", Notice);
			builder.AddComponentParameter(9, "Loading", Busy);
			builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
			{
				// Serial or lot trace
				content.OpenElement(11, "section");
				content.AddAttribute(12, "class", "tr-card");
				content.AddMarkupContent(13, "<h2>Find a serial or lot (warranty)</h2>\n        ");
				content.OpenElement(14, "div");
				content.AddAttribute(15, "class", "tr-row");
				content.OpenElement(16, "label");
				content.AddContent(17, "Serial or lot number ");
				content.OpenElement(18, "input");
				// This is two-way binding: the value is formatted into the attribute, the binder
				// writes changes back to the field, and SetUpdatesAttributeName tells the renderer
				// that the browser also changes "value".
				content.AddAttribute(19, "value", BindConverter.FormatValue(number));
				content.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, value => number = value, number));
				content.SetUpdatesAttributeName("value");
				content.CloseElement();
				content.CloseElement();
				content.AddMarkupContent(21, "\n            ");
				content.OpenElement(22, "button");
				content.AddAttribute(23, "class", "tr-btn tr-primary");
				// Find stays disabled until the trimmed number has at least two characters, so " 7
				// " trims to "7" with length 1 and the button stays off.
				content.AddAttribute(24, "disabled", Busy || number.Trim().Length < 2);
				content.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TraceAsync));
				content.AddContent(26, "Find");
				content.CloseElement();
				content.CloseElement();
				// This message appears only after a search has returned zero rows, because before
				// the first search traces is null.
				if (traces != null && traces.Count == 0)
				{
					content.AddMarkupContent(27, "<div class=\"tr-muted\">Nothing found with this number.</div>");
				}
				// A null list is replaced by an empty one so the loop can run before any search.
				foreach (var trace in traces ?? new List<TraceDto>())
				{
					content.OpenElement(28, "div");
					// The card is marked good only when a warranty end date exists and is today or
					// later; a missing date falls to the warning style.
					content.AddAttribute(29, "class", "tr-msg " + (trace.WarrantyUntil is DateOnly until && until >= Today ? "tr-good" : "tr-warn"));
					content.OpenElement(30, "b");
					content.AddContent(31, trace.Lot.ProductName);
					content.CloseElement();
					content.AddContent(32, " - ");
					// A lot without a serial is shown by its batch number instead.
					content.AddContent(33, trace.Lot.SerialNo == null ? "lot " + trace.Lot.BatchNo : "serial " + trace.Lot.SerialNo);
					content.AddContent(34, ", in stock ");
					content.AddContent(35, TradeFormat.Qty(trace.Lot.Quantity));
					content.AddContent(36, " (");
					content.AddContent(37, trace.Lot.Warehouse);
					content.AddMarkupContent(38, ")\n");
					// The sale line appears only when SoldOn has a value, and the warranty text
					// then covers three cases: still running, already ended, or no end date.
					if (trace.SoldOn is DateOnly sold)
					{
						content.OpenElement(39, "div");
						content.AddContent(40, "Sold on ");
						content.AddContent(41, TradeFormat.Date(sold));
						content.AddContent(42, ". ");
						content.AddContent(43, trace.WarrantyUntil is DateOnly end
							? (end >= Today ? "In warranty until " + TradeFormat.Date(end) + "." : "Warranty ended on " + TradeFormat.Date(end) + ".")
							: "No warranty period set.");
						content.CloseElement();
					}
					// Each stock movement of the traced lot is listed on its own muted line under
					// the card.
					foreach (var move in trace.Moves)
					{
						content.OpenElement(44, "div");
						content.AddAttribute(45, "class", "tr-muted");
						content.AddContent(46, TradeFormat.Date(move.Date));
						content.AddContent(47, " ");
						content.AddContent(48, move.DocumentType);
						content.AddContent(49, " ");
						content.AddContent(50, move.DocumentNo);
						content.AddContent(51, ", ");
						content.AddContent(52, move.Party);
						content.AddContent(53, ": ");
						content.AddContent(54, TradeFormat.Qty(move.Quantity));
						content.CloseElement();
					}
					content.CloseElement();
				}
				content.CloseElement();
				content.AddMarkupContent(55, "\n\n    ");

				// Lot stock
				content.OpenElement(56, "section");
				content.AddAttribute(57, "class", "tr-card");
				content.AddMarkupContent(58, "<h2>Lot stock</h2>\n        ");
				content.OpenElement(59, "div");
				content.AddAttribute(60, "class", "tr-grid");
				content.OpenElement(61, "label");
				content.AddContent(62, "Search ");
				content.OpenElement(63, "input");
				content.AddAttribute(64, "placeholder", "Product, lot or serial");
				content.AddAttribute(65, "value", BindConverter.FormatValue(search));
				content.AddAttribute(66, "onchange", EventCallback.Factory.CreateBinder(this, value => search = value, search));
				content.SetUpdatesAttributeName("value");
				content.CloseElement();
				content.CloseElement();
				content.AddMarkupContent(67, "\n            ");
				content.OpenElement(68, "label");
				content.AddContent(69, "Expiring within (days) ");
				content.OpenElement(70, "input");
				content.AddAttribute(71, "type", "number");
				content.AddAttribute(72, "min", "0");
				content.AddAttribute(73, "placeholder", "All");
				// The number input is formatted and parsed with the invariant culture, so the
				// value does not depend on the user's locale.
				content.AddAttribute(74, "value", BindConverter.FormatValue(days, CultureInfo.InvariantCulture));
				content.AddAttribute(75, "onchange", EventCallback.Factory.CreateBinder(this, value => days = value, days, CultureInfo.InvariantCulture));
				content.SetUpdatesAttributeName("value");
				content.CloseElement();
				content.CloseElement();
				content.CloseElement();
				content.AddMarkupContent(76, "\n        ");
				content.OpenElement(77, "button");
				content.AddAttribute(78, "class", "tr-btn");
				content.AddAttribute(79, "disabled", Busy);
				content.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
				content.AddContent(81, "Show");
				content.CloseElement();
				// An empty result shows a hint to enter batch or serial numbers on purchase bill
				// lines, a null result shows nothing, and anything else renders the table.
				if (lots != null && lots.Count == 0)
				{
					content.AddMarkupContent(82, "<div class=\"tr-muted\">No lot or serial stock. Type the batch or serial on a purchase bill line to start.</div>");
				}
				else if (lots != null)
				{
					content.OpenElement(83, "div");
					content.AddAttribute(84, "class", "tr-scroll");
					content.OpenElement(85, "table");
					content.AddMarkupContent(86, "<thead><tr><th>Product</th><th>Lot</th><th>Serial</th><th>Expiry</th><th>Warehouse</th><th class=\"tr-num\">Quantity</th></tr></thead>\n                    ");
					content.OpenElement(87, "tbody");
					foreach (var row in lots)
					{
						content.OpenElement(88, "tr");
						content.OpenElement(89, "td");
						content.AddContent(90, row.ProductName);
						content.CloseElement();
						content.OpenElement(91, "td");
						content.AddContent(92, row.BatchNo);
						content.CloseElement();
						content.OpenElement(93, "td");
						content.AddContent(94, row.SerialNo);
						content.CloseElement();
						content.AddMarkupContent(95, "\n                                ");
						content.OpenElement(96, "td");
						// The comparison on a nullable date is false when ExpiryDate is null, so
						// lots without an expiry are never marked late.
						content.AddAttribute(97, "class", row.ExpiryDate < Today ? "tr-late" : "");
						// A dash is shown when the lot has no expiry date.
						content.AddContent(98, row.ExpiryDate is DateOnly expiry ? TradeFormat.Date(expiry) : "-");
						content.CloseElement();
						content.OpenElement(99, "td");
						content.AddContent(100, row.Warehouse);
						content.CloseElement();
						content.OpenElement(101, "td");
						content.AddAttribute(102, "class", "tr-num");
						content.AddContent(103, TradeFormat.Qty(row.Quantity));
						content.CloseElement();
						content.CloseElement();
					}
					content.CloseElement();
					content.CloseElement();
					content.CloseElement();
				}
				content.CloseElement();
				content.AddMarkupContent(104, "\n\n    ");

				// Variant stock
				content.OpenElement(105, "section");
				content.AddAttribute(106, "class", "tr-card");
				content.AddMarkupContent(107, "<h2>Variant stock (size, colour)</h2>\n        ");
				content.OpenElement(108, "button");
				content.AddAttribute(109, "class", "tr-btn");
				content.AddAttribute(110, "disabled", Busy);
				content.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, VariantsAsync));
				content.AddContent(112, "Show");
				content.CloseElement();
				// This follows the same null, empty and filled cases as the lot table above.
				if (variants != null && variants.Count == 0)
				{
					content.AddMarkupContent(113, "<div class=\"tr-muted\">No variant has been bought or sold through a bill yet.</div>");
				}
				else if (variants != null)
				{
					content.OpenElement(114, "div");
					content.AddAttribute(115, "class", "tr-scroll");
					content.OpenElement(116, "table");
					content.AddMarkupContent(117, "<thead><tr><th>Product</th><th>Variant</th><th class=\"tr-num\">Received</th><th class=\"tr-num\">Sold</th><th class=\"tr-num\">Stock</th></tr></thead>\n                    ");
					content.OpenElement(118, "tbody");
					foreach (var variant in variants)
					{
						content.OpenElement(119, "tr");
						content.OpenElement(120, "td");
						content.AddContent(121, variant.ProductName);
						content.CloseElement();
						content.OpenElement(122, "td");
						content.AddContent(123, variant.VariantName);
						content.CloseElement();
						content.OpenElement(124, "td");
						content.AddAttribute(125, "class", "tr-num");
						content.AddContent(126, TradeFormat.Qty(variant.Bought));
						content.CloseElement();
						content.OpenElement(127, "td");
						content.AddAttribute(128, "class", "tr-num");
						content.AddContent(129, TradeFormat.Qty(variant.Sold));
						content.CloseElement();
						content.OpenElement(130, "td");
						// Stock below zero is highlighted, so a row showing -2 gets the tr-late
						// class next to tr-num.
						content.AddAttribute(131, "class", "tr-num " + (variant.Stock < 0m ? "tr-late" : ""));
						content.AddContent(132, TradeFormat.Qty(variant.Stock));
						content.CloseElement();
						content.CloseElement();
					}
					content.CloseElement();
					content.CloseElement();
					content.CloseElement();
					content.AddMarkupContent(133, "\n            ");
					content.AddMarkupContent(134, "<p class=\"tr-muted\">Counted from posted bills where the variant was chosen on the line.</p>");
				}
				content.CloseElement();
			}));
			builder.CloseComponent();
		}

		private async Task TraceAsync()
		{
			// The trimmed number is URL-escaped so that characters such as spaces or "&" cannot
			// break the query string.
			traces = await Run(() => Api.GetAsync<List<TraceDto>>($"api/trade/trace?number={System.Uri.EscapeDataString(number.Trim())}"));
		}

		private async Task LoadAsync()
		{
			// The search parameter is always sent, even when it is empty. expiringInDays is added
			// only when days has a value, so a search of "abc" with 30 days requests
			// "api/trade/lots?search=abc&expiringInDays=30".
			lots = await Run(() => Api.GetAsync<List<LotRowDto>>(
				$"api/trade/lots?search={System.Uri.EscapeDataString(search.Trim())}" +
				(days is int d ? $"&expiringInDays={d}" : "")));
		}

		private async Task VariantsAsync()
		{
			// The variant summary takes no filters and reloads the whole list on each press.
			variants = await Run(() => Api.GetAsync<List<VariantStockDto>>("api/trade/variant-stock"));
		}
	}
}
