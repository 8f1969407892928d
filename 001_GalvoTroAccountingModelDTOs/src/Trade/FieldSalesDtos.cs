namespace GalvoTro.Accounting.Model.DTOs.Trade;

// ── PARTY PRICING ────────────────────────────────────────────
public class CustomerPricingDto
{
    public int CustomerId { get; set; }
    public string CustomerName { get; set; } = "";
    /// <summary>
    /// Nothing in this type requires these ids to appear in PriceLists or Agents.
    /// </summary>
    public int? PriceListId { get; set; }
    public int? AgentId { get; set; }
    public List<NamedId> PriceLists { get; set; } = [];   // for the picker
    public List<NamedId> Agents { get; set; } = [];
    public List<PartyRateDto> Rates { get; set; } = [];   // the customer's own
}

/// <summary>
/// There is no customer id here, so the customer this applies to has to be supplied alongside the
/// request.
/// </summary>
public class SaveCustomerPricingRequest
{
    public int? PriceListId { get; set; }
    public int? AgentId { get; set; }
}

public class SavePartyRateRequest
{
    public int CustomerId { get; set; }
    public int ProductId { get; set; }
    public decimal Rate { get; set; }
}

// ── AGENTS AND COMMISSION ────────────────────────────────────
public class AgentDto
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Phone { get; set; }
    /// <summary>
    /// Type and PayableOn are plain strings, so nothing here limits them to the values named in the
    /// comments.
    /// </summary>
    public string Type { get; set; } = "Broker";        // Broker / Employee
    public decimal CommissionPct { get; set; }
    public string PayableOn { get; set; } = "Sale";      // Sale / Collection
    public bool IsActive { get; set; } = true;

    /// <summary>What the business owes this agent right now.</summary>
    public decimal Balance { get; set; }
}

public class CommissionLineDto
{
    public int SalesInvoiceId { get; set; }
    public string DocumentNo { get; set; } = "";
    public DateOnly DocumentDate { get; set; }
    public string CustomerName { get; set; } = "";
    /// <summary>The document total the % applies to.</summary>
    public decimal Taxable { get; set; }
    /// <summary>
    /// Percent is held on each line, so one agent's statement can mix rates across invoices.
    /// </summary>
    public decimal Percent { get; set; }
    /// <summary>The receipts against the invoice, for the paid-on-collection share.</summary>
    public decimal Collected { get; set; }
    public decimal Commission { get; set; }
    public decimal Earned { get; set; }
}

public class CommissionPaymentDto
{
    public int Id { get; set; }
    public int AgentId { get; set; }
    public DateOnly PaidOn { get; set; }
    public decimal Amount { get; set; }
    public string Note { get; set; }
}

public class CommissionStatementDto
{
    public AgentDto Agent { get; set; } = new();
    public DateOnly From { get; set; }
    public DateOnly To { get; set; }
    public List<CommissionLineDto> Lines { get; set; } = [];
    public List<CommissionPaymentDto> Payments { get; set; } = [];
    public decimal Commission { get; set; }   // earned in the window
    public decimal Paid { get; set; }
    /// <summary>What this agent has actually earned in the window, net of the
    /// collection withheld; that is what turns into a commission payable.</summary>
    public decimal Earned { get; set; }
}

/// <summary>Naming who sold the stock, either on a sale or at the moment
/// a cheque is written against one.</summary>
public class InvoiceAgentRequest
{
    /// <summary>
    /// AgentId and CommissionPct are separate nullables, so either can arrive without the other.
    /// </summary>
    public int? AgentId { get; set; }
    public decimal? CommissionPct { get; set; }
    public string DocumentNo { get; set; } = "";
}

// ── LINE INTELLIGENCE ────────────────────────────────────────

/// <summary>Everything the sales screen needs to turn a picked item into a line:
/// its packings, its variants with the stock left in each, the batches to
/// choose from for an expiring drug, and whether it takes serials.</summary>
public class LineOptionsDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = "";
    public string Unit { get; set; } = "";
    public List<PackChoice> Packs { get; set; } = [];
    public List<VariantChoice> Variants { get; set; } = [];
    public List<BatchChoice> Batches { get; set; } = [];
    /// <summary>
    /// Serials are bare numbers with no quantity, unlike Batches, which each carry a Quantity.
    /// </summary>
    public List<string> Serials { get; set; } = [];

    // the rules the matching field already carries, shown but also applied:
    public int? WarrantyMonths { get; set; }            // Serial.WarrantyMonths
    /// <summary>
    /// SchemeBuy and SchemeFree come from one offer and should be read as a pair.
    /// </summary>
    public decimal? SchemeBuy { get; set; }             // the offer that fires on the line
    public decimal? SchemeFree { get; set; }

    public decimal? GstSlabPrice { get; set; }          // Hsn.GstSlabPrice
    public int? GstAboveTaxCodeId { get; set; }         // Hsn.GstAboveTaxCode
    public decimal? GstAbovePercent { get; set; }
    public int? DefaultTaxCodeId { get; set; }          // Product.DefaultTaxCode
    public decimal? DefaultTaxPercent { get; set; }
}

public class PackChoice
{
    public int Id { get; set; }
    public string Name { get; set; } = "";       // "Box of 20"
    /// <summary>
    /// Factor turns a count of this packing into base units, so 3 boxes at Factor 20 make 60 units.
    /// Price is held separately and need not equal Factor times the unit price.
    /// </summary>
    public decimal Factor { get; set; }          // 20, in base units
    public decimal Price { get; set; }           // this packing's own price
    public string Barcode { get; set; }          // the carton code a scanner reads
}

public class VariantChoice
{
    public int Id { get; set; }                  // 0 for the bare product
    public string Name { get; set; } = "";
    public decimal? AdditionalPrice { get; set; }
    public decimal Stock { get; set; }           // stock left
}

public class BatchChoice
{
    public string BatchNo { get; set; } = "";
    public DateOnly? ExpiryDate { get; set; }
    public decimal Quantity { get; set; }
}

// ── LOT REGISTER AND TRACEABILITY ────────────────────────────────
public class LotRowDto
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string ProductName { get; set; } = "";
    public string BatchNo { get; set; }
    public string SerialNo { get; set; }
    public DateOnly? ExpiryDate { get; set; }
    public decimal Quantity { get; set; }
    public string Warehouse { get; set; } = "";
}

public class TraceMoveDto
{
    public DateOnly Date { get; set; }
    public string DocumentType { get; set; } = "";
    public string DocumentNo { get; set; } = "";
    public string Party { get; set; } = "";
    public decimal Quantity { get; set; }
}

public class TraceDto
{
    public LotRowDto Lot { get; set; } = new();
    public List<TraceMoveDto> Moves { get; set; } = [];

    // the service book alongside the trail of it:
    public int? WarrantyMonths { get; set; }
    public DateOnly? SoldOn { get; set; }
    public DateOnly? WarrantyUntil { get; set; }
}

// ── BY-VARIANT STOCK ─────────────────────────────────────────────
public class VariantStockDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = "";
    public int VariantId { get; set; }
    public string VariantName { get; set; } = "";
    public decimal Bought { get; set; }
    public decimal Sold { get; set; }
    /// <summary>
    /// Computed on every read and has no setter, so an incoming value is never stored. Nothing
    /// clamps it: Bought 10 and Sold 12 give -2.
    /// </summary>
    public decimal Stock => Bought - Sold;
}

// ── CROSS REFERENCE ──────────────────────────────────────────────
public class CrossRefDto
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string ProductName { get; set; } = "";
    public string RefNo { get; set; } = "";
    public string Note { get; set; }
    public decimal Stock { get; set; }
}

// ── SCHEMES ──────────────────────────────────────────────────────
public class SchemeDto
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public decimal BuyQty { get; set; }
    public decimal FreeQty { get; set; }
    public DateOnly? FromDate { get; set; }
    public DateOnly? ToDate { get; set; }
}

// ── THE PRODUCT'S EXTRA FIELDS SCREEN ────────────────────────────
public class ProductExtrasDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = "";

    public int? WarrantyMonths { get; set; }
    public decimal? GstSlabPrice { get; set; }
    public int? GstAboveTaxCodeId { get; set; }

    public List<NamedId> TaxCodes { get; set; } = [];

    public List<CrossRefDto> CrossRefs { get; set; } = [];
    public List<SchemeDto> Schemes { get; set; } = [];
}

// ── THE DELIVERY CHALLAN ──────────────────────────────────────────
public class DispatchItemDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = "";
    public string Description { get; set; }
    public decimal Quantity { get; set; }
    public string Unit { get; set; } = "";
    public string Packages { get; set; }
    /// <summary>
    /// Ordered and SentEarlier are nullable, so a missing figure stays distinct from zero; Quantity
    /// has no such null.
    /// </summary>
    public decimal? Ordered { get; set; }
    public decimal? SentEarlier { get; set; }
}

public class ChallanDto
{
    public int DispatchId { get; set; }
    public string DocumentNo { get; set; } = "";
    public DateOnly DocumentDate { get; set; }
    public string Status { get; set; } = "";
    public string CompanyName { get; set; } = "";
    public string CustomerName { get; set; } = "";
    public string OrderNo { get; set; }
    public string CompanyGstin { get; set; }
    public string CustomerGstin { get; set; }
    public string CustomerPhone { get; set; }
    public string ShippingAddress { get; set; }
    public string Transporter { get; set; }
    public string VehicleNo { get; set; }
    public string LrNo { get; set; }
    public string EwayBillNo { get; set; }
    public string Notes { get; set; }
    public List<DispatchItemDto> Items { get; set; } = [];
}

// ── LOADING FROM A SALES ORDER ────────────────────────────────────
public class SaveDispatchItemsRequest
{
    /// <summary>
    /// The challan and this save share the DispatchItemDto shape, so a field added there travels
    /// both ways.
    /// </summary>
    public List<DispatchItemDto> Items { get; set; } = [];
}

public class DispatchPickDto
{
    public int Id { get; set; }
    public string DocumentNo { get; set; } = "";
    public DateOnly DocumentDate { get; set; }
    public string CustomerName { get; set; } = "";
    public string Status { get; set; } = "";
    /// <summary>
    /// This is a count of lines, not the lines themselves. ChallanDto.Items, by contrast, is the
    /// list.
    /// </summary>
    public int Items { get; set; }
}

// ── THE FIELD-ORDER BOY'S ORDER ───────────────────────────────────
// A deliberately small ask: who, what, how many. The server prices each
// line from the customer's books (Hsn-first) and assigns number and status.
public class FieldOrderRequest
{
    /// <summary>
    /// Each line carries only product and quantity. Rate, discount and tax come back in
    /// FieldOrderLineResult.
    /// </summary>
    public int CustomerId { get; set; }
    public List<FieldOrderLine> Lines { get; set; } = [];
    public string Notes { get; set; }
    /// <summary>The phone's own id for this order; a queued order that makes
    /// the round trip twice must not become two orders.</summary>
    public string ClientRequestId { get; set; } = "";
}

public class FieldOrderLine
{
    public int ProductId { get; set; }
    public decimal Quantity { get; set; }
}

public class FieldOrderResult
{
    public int SalesOrderId { get; set; }
    public string DocumentNo { get; set; } = "";
    public DateOnly DocumentDate { get; set; }
    public string CustomerName { get; set; } = "";
    public decimal GrandTotal { get; set; }
    public string Status { get; set; } = "";          // Confirmed, or Pending approval
    public List<FieldOrderLineResult> Lines { get; set; } = [];
}

public class FieldOrderLineResult
{
    public string ProductName { get; set; } = "";
    public decimal Quantity { get; set; }
    public decimal Rate { get; set; }
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal Net { get; set; }
}
