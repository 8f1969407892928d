/*
 * Static helpers that turn one JSON row of a master-data or stock record into the short strings a
 * list shows: title, subtitle, badge, amount, quantity and status. A few helpers return booleans
 * that decide whether a stock document may be edited or deleted. FixOpening changes a mutable
 * JsonObject in place rather than reading a JsonElement. RejectUomDelete answers a delete request
 * itself with a failed result. The helpers share no mutable state, and none of them depends on
 * another being called first.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Master data and stock records the app lists: how each row is titled, described and badged.
/// </summary>
public sealed partial class EntityRegistry
{
    /// <summary>Fills a missing opening value from opening quantity × opening rate.</summary>
    private static void FixOpening(JsonObject o)
    {
        // A missing key, or a value that can't be read as a decimal, counts as 0, so the product
        // below is 0 whenever quantity or rate is absent.
        decimal Num(string k) => o[k] is JsonValue v && v.TryGetValue(out decimal d) ? d : 0m;
        // Only a zero or absent openingValue is replaced, and any nonzero value the row already
        // holds is kept. Math.Round uses banker's rounding by default, so 1 × 2.345 gives 2.34,
        // while 4 × 2.5 = 10 is stored as is.
        if (Num("openingValue") == 0m) o["openingValue"] = System.Math.Round(Num("openingQuantity") * Num("openingRate"), 2);
    }
    /// <summary>
    /// Fixed set of four party status names, kept in this order.
    /// </summary>
    private static readonly string[] PartyStatus = { "Active", "Inactive", "Blocked", "Prospect" };

    // Party groups
    private static string? PartyGroupTitle(JsonElement e) => J.Str(e, "groupName", "—");
    /// <summary>
    /// The "under" part is added only when J.Has reports a parent group name. Code and nature are
    /// always joined with the separator, even when one of them is empty.
    /// </summary>
    private static string? PartyGroupSubtitle(JsonElement e) =>
        J.Str(e, "groupCode") + " · " + J.Str(e, "natureOfGroup") + (J.Has(e, "parentGroupName") ? " · under " + J.Str(e, "parentGroupName") : "");
    /// <summary>
    /// Yields null, not an empty string, when the row is not a system group.
    /// </summary>
    private static string? PartyGroupBadge(JsonElement e) => J.Bool(e, "isSystemGroup") ? "System" : null;

    // Ledgers
    private static string? AccountTitle(JsonElement e) => J.Str(e, "accountName", "—");
    /// <summary>
    /// Concatenated without filtering, so a row with no group name still ends in a trailing " · ".
    /// </summary>
    private static string? AccountSubtitle(JsonElement e) => J.Str(e, "accountCode") + " · " + J.Str(e, "accountGroupName");
    /// <summary>
    /// Passes the account type text through as it is.
    /// </summary>
    private static string? AccountTypeText(JsonElement e) => J.Str(e, "accountType");
    /// <summary>
    /// Null unless the account is flagged as a system account.
    /// </summary>
    private static string? AccountBadge(JsonElement e) => J.Bool(e, "isSystemAccount") ? "System" : null;

    // Customers
    private static string? CustomerTitle(JsonElement e) => J.First(e, new[] { "tradeName", "legalName" }) ?? "—";
    /// <summary>
    /// Empty and null parts are dropped before joining, so no separator is left dangling: code "C1"
    /// with no phone and GSTIN "G" gives "C1 · G". With none of the three, the result is an empty
    /// string.
    /// </summary>
    private static string? CustomerSubtitle(JsonElement e) =>
        string.Join(" · ", new[] { J.Str(e, "customerCode"), J.Str(e, "phone"), J.Str(e, "gstin") }.Where(x => !string.IsNullOrEmpty(x)));
    private static string? CustomerStatus(JsonElement e) => J.Str(e, "status");

    // Vendors
    private static string? VendorTitle(JsonElement e) => J.First(e, new[] { "tradeName", "legalName" }) ?? "—";
    /// <summary>
    /// Same filtering as the customer subtitle, keyed on the vendor code.
    /// </summary>
    private static string? VendorSubtitle(JsonElement e) =>
        string.Join(" · ", new[] { J.Str(e, "vendorCode"), J.Str(e, "phone"), J.Str(e, "gstin") }.Where(x => !string.IsNullOrEmpty(x)));
    private static string? VendorStatus(JsonElement e) => J.Str(e, "status");

    // Products
    private static string? ProductTitle(JsonElement e) => J.Str(e, "productName", "—");
    private static string? ProductSubtitle(JsonElement e) =>
        string.Join(" · ", new[] { J.Str(e, "productCode"), J.Str(e, "categoryName"), J.Str(e, "uomName") }.Where(x => !string.IsNullOrEmpty(x)));
    /// <summary>
    /// The service flag is checked first, so a row flagged both as a service and as stock-tracked
    /// is badged "Service". With neither flag set it returns null.
    /// </summary>
    private static string? ProductBadge(JsonElement e) => J.Bool(e, "isService") ? "Service" : J.Bool(e, "stockTracked") ? "Stock" : null;

    // Bank accounts
    private static string? BankAccountTitle(JsonElement e) => J.Str(e, "bankName", "—");
    /// <summary>
    /// The account number goes through Mask before being shown. The holder name is appended after
    /// the separator without any check.
    /// </summary>
    private static string? BankAccountSubtitle(JsonElement e) => Mask(J.Str(e, "accountNumber")) + " · " + J.Str(e, "accountHolderName");
    private static string? BankAccountTypeText(JsonElement e) => J.Str(e, "accountType");

    // Cash accounts
    private static string? CashAccountTitle(JsonElement e) => J.Str(e, "cashAccountName", "—");
    /// <summary>
    /// The keys are passed in this order: ledger account name first, then branch name.
    /// </summary>
    private static string? CashAccountSubtitle(JsonElement e) => J.First(e, new[] { "ledgerAccountName", "branchName" });

    // Treasury receipts and payments
    private static string? CashBankTransactionTitle(JsonElement e) => J.Str(e, "transactionType") + " · " + J.Str(e, "bankName");
    /// <summary>
    /// Date and reference are joined with a fixed separator, unlike the helpers that use Join.
    /// </summary>
    private static string? CashBankTransactionSubtitle(JsonElement e) => Fmt.Date(J.Date(e, "transactionDate")) + " · " + J.Str(e, "referenceDocumentNo");
    private static string? CashBankTransactionAmount(JsonElement e) => Fmt.Money(J.Dec(e, "amount"), true);
    /// <summary>
    /// Always one of two labels, never null, because the flag alone selects the wording.
    /// </summary>
    private static string? CashBankTransactionStatus(JsonElement e) => J.Bool(e, "isReconciled") ? "Reconciled" : "Unreconciled";

    // Transfers between own books
    private static string? ContraTitle(JsonElement e) => J.Str(e, "fromAccountName") + " → " + J.Str(e, "toAccountName");
    /// <summary>
    /// Uses the transfer date, not a transaction date.
    /// </summary>
    private static string? ContraSubtitle(JsonElement e) => Fmt.Date(J.Date(e, "transferDate")) + " · " + J.Str(e, "referenceNo");
    private static string? ContraAmount(JsonElement e) => Fmt.Money(J.Dec(e, "amount"), true);
    private static string? ContraStatus(JsonElement e) => J.Str(e, "status");

    // Company profile
    private static string? CompanyTitle(JsonElement e) => J.Str(e, "companyName", "—");
    /// <summary>
    /// Code and GSTIN go through Join rather than plain concatenation.
    /// </summary>
    private static string? CompanySubtitle(JsonElement e) => Join(new[] { J.Str(e, "companyCode"), J.Str(e, "gstin") });

    // Domains
    private static string? DomainTitle(JsonElement e) => J.Str(e, "domainName", "—");
    /// <summary>
    /// Shared by any list whose rows carry an isActive flag. Its text for false is "Disabled", not
    /// "Inactive".
    /// </summary>
    private static string? ActiveStatus(JsonElement e) => J.Bool(e, "isActive") ? "Active" : "Disabled";
    /// <summary>
    /// Null unless the row is flagged primary.
    /// </summary>
    private static string? PrimaryBadge(JsonElement e) => J.Bool(e, "isPrimary") ? "Primary" : null;

    // Branches
    private static string? BranchTitle(JsonElement e) => J.Str(e, "branchName", "—");
    /// <summary>
    /// Code and city are joined through Join, like the other location lists.
    /// </summary>
    private static string? BranchSubtitle(JsonElement e) => Join(new[] { J.Str(e, "branchCode"), J.Str(e, "city") });
    /// <summary>
    /// Badge only for the head-office branch, otherwise null.
    /// </summary>
    private static string? BranchBadge(JsonElement e) => J.Bool(e, "isHeadOffice") ? "Head office" : null;

    // Accounting years
    private static string? AccountingYearTitle(JsonElement e) => J.Str(e, "yearName", "—");
    /// <summary>
    /// Start and end dates are joined with an en dash to show the span of the year.
    /// </summary>
    private static string? AccountingYearSubtitle(JsonElement e) => Fmt.Date(J.Date(e, "startDate")) + " – " + Fmt.Date(J.Date(e, "endDate"));
    /// <summary>
    /// "Current" takes precedence, so a year flagged both current and closed shows "Current". With
    /// neither flag set it returns null.
    /// </summary>
    private static string? AccountingYearBadge(JsonElement e) => J.Bool(e, "isCurrent") ? "Current" : J.Bool(e, "isClosed") ? "Closed" : null;

    // Product categories
    private static string? CategoryTitle(JsonElement e) => J.Str(e, "categoryName", "—");
    /// <summary>
    /// The parent element is null, not an empty string, when no parent category name is present.
    /// </summary>
    private static string? CategorySubtitle(JsonElement e) =>
        Join(new[] { J.Str(e, "categoryCode"), J.Has(e, "parentCategoryName") ? "under " + J.Str(e, "parentCategoryName") : null });

    // Units of measure
    private static string? UomTitle(JsonElement e) => J.Str(e, "uomName", "—");
    /// <summary>
    /// Code and category are joined through Join.
    /// </summary>
    private static string? UomSubtitle(JsonElement e) => Join(new[] { J.Str(e, "uomCode"), J.Str(e, "uomCategory") });
    /// <summary>
    /// Completes at once with Success false and a fixed message. It never reads the row and never
    /// calls any service.
    /// </summary>
    private static Task<ApiResult<JsonElement>> RejectUomDelete(JsonObject row) =>
        Task.FromResult(new ApiResult<JsonElement> { Success = false, Message = "Units are managed by the administrator." });

    // Warehouses
    private static string? WarehouseTitle(JsonElement e) => J.Str(e, "warehouseName", "—");
    /// <summary>
    /// Same code-and-city layout as the branch subtitle.
    /// </summary>
    private static string? WarehouseSubtitle(JsonElement e) => Join(new[] { J.Str(e, "warehouseCode"), J.Str(e, "city") });
    /// <summary>
    /// Null unless the row is flagged as the default.
    /// </summary>
    private static string? DefaultBadge(JsonElement e) => J.Bool(e, "isDefault") ? "Default" : null;

    // Brands
    private static string? BrandTitle(JsonElement e) => J.Str(e, "brandName", "—");
    /// <summary>
    /// The subtitle is just the code, with no label or separator.
    /// </summary>
    private static string? BrandSubtitle(JsonElement e) => J.Str(e, "brandCode");

    // Attributes
    private static string? AttributeTitle(JsonElement e) => J.Str(e, "attributeName", "—");
    /// <summary>
    /// Code and group name are joined through Join.
    /// </summary>
    private static string? AttributeSubtitle(JsonElement e) => Join(new[] { J.Str(e, "attributeCode"), J.Str(e, "groupName") });
    /// <summary>
    /// Badge only for attributes marked as a variant axis.
    /// </summary>
    private static string? AttributeBadge(JsonElement e) => J.Bool(e, "isVariantAxis") ? "Variant axis" : null;

    // Collections
    private static string? CollectionTitle(JsonElement e) => J.Str(e, "collectionName", "—");
    /// <summary>
    /// A null count becomes 0 through GetValueOrDefault, so the text reads "0 products" rather than
    /// " products".
    /// </summary>
    private static string? CollectionSubtitle(JsonElement e) =>
        Join(new[] { J.Str(e, "collectionCode"), $"{J.Int(e, "productCount").GetValueOrDefault()} products" });

    /// <summary>
    /// Title for the product chooser, from the product name with "—" passed as the fallback.
    /// </summary>
    private static string? ProductPickTitle(JsonElement e) => J.Str(e, "productName", "—");
    /// <summary>
    /// Subtitle for the product chooser: only the product code.
    /// </summary>
    private static string? ProductPickSubtitle(JsonElement e) => J.Str(e, "productCode");

    // Variants
    private static string? VariantTitle(JsonElement e) => J.Str(e, "variantName", "—");
    /// <summary>
    /// Code and SKU are joined through Join.
    /// </summary>
    private static string? VariantSubtitle(JsonElement e) => Join(new[] { J.Str(e, "variantCode"), J.Str(e, "sku") });
    /// <summary>
    /// Null when the row has no additionalPrice key. Otherwise the money text gets a leading "+",
    /// so 50 becomes "+" followed by whatever Fmt.Money gives for 50.
    /// </summary>
    private static string? VariantExtraPrice(JsonElement e) => J.Has(e, "additionalPrice") ? "+" + Fmt.Money(J.Dec(e, "additionalPrice"), true) : null;

    // Product prices
    private static string? PriceTitle(JsonElement e) => Fmt.Money(J.Dec(e, "sellingPrice"), true);
    /// <summary>
    /// "Default price" is used only when priceListName comes back null. The cost part is always
    /// present, because it starts with the literal "Cost ".
    /// </summary>
    private static string? PriceSubtitle(JsonElement e) =>
        Join(new[] { J.Str(e, "priceListName") ?? "Default price", "Cost " + Fmt.Money(J.Dec(e, "costPrice"), true) });
    /// <summary>
    /// Null when there is no mrp key, so rows without an MRP get no extra line.
    /// </summary>
    private static string? PriceMrp(JsonElement e) => J.Has(e, "mrp") ? "MRP " + Fmt.Money(J.Dec(e, "mrp"), true) : null;

    // Tax codes
    private static string? TaxCodeTitle(JsonElement e) => J.Str(e, "taxCodeName", "—");
    /// <summary>
    /// Each date contributes only when J.Date gives a value. A code with only a start date gets
    /// just the "From" part, and one with neither passes two nulls to Join.
    /// </summary>
    private static string? TaxCodeSubtitle(JsonElement e) =>
        Join(new[]
        {
            J.Date(e, "effectiveFrom") is { } from ? "From " + Fmt.Date(from) : null,
            J.Date(e, "effectiveTo") is { } to ? "To " + Fmt.Date(to) : null,
        });

    // Stock levels per warehouse
    private static string? StockLevelTitle(JsonElement e) => J.Str(e, "warehouseName", "—");
    /// <summary>
    /// All three levels are always present, each with its own label, whatever their values.
    /// </summary>
    private static string? StockLevelSubtitle(JsonElement e) =>
        Join(new[] { "Reorder " + Fmt.Num(J.Dec(e, "reorderLevel")), "Min " + Fmt.Num(J.Dec(e, "minStockLevel")), "Max " + Fmt.Num(J.Dec(e, "maxStockLevel")) });

    // Opening stock
    private static string? OpeningStockSubtitle(JsonElement e) => Join(new[] { J.Str(e, "warehouseName"), J.Str(e, "financialYearName") });
    /// <summary>
    /// Shows the two inputs that FixOpening multiplies to fill a missing openingValue.
    /// </summary>
    private static string? OpeningStockQuantity(JsonElement e) => Fmt.Num(J.Dec(e, "openingQuantity")) + " × " + Fmt.Money(J.Dec(e, "openingRate"), true);
    /// <summary>
    /// Shows the stored opening value, which FixOpening may have derived earlier.
    /// </summary>
    private static string? OpeningStockValue(JsonElement e) => Fmt.Money(J.Dec(e, "openingValue"), true);

    // Specifications
    private static string? AttributeValueTitle(JsonElement e) => J.Str(e, "attributeName", "—");
    /// <summary>
    /// Shows the raw value text of the specification.
    /// </summary>
    private static string? AttributeValueSubtitle(JsonElement e) => J.Str(e, "valueText");

    // Images
    private static string? ImageTitle(JsonElement e)
    {
        // The alt text is read once and tested for both null and empty.
        var alt = J.Str(e, "altText");
        // Both a null and an empty alt text fall back to the generic "Image".
        return string.IsNullOrEmpty(alt) ? "Image" : alt;
    }
    /// <summary>
    /// Shows the URL text unchanged.
    /// </summary>
    private static string? ImageSubtitle(JsonElement e) => J.Str(e, "url");
    /// <summary>
    /// Same primary test as PrimaryBadge, kept as its own helper for images.
    /// </summary>
    private static string? ImageBadge(JsonElement e) => J.Bool(e, "isPrimary") ? "Primary" : null;

    // Media
    private static string? MediaTitle(JsonElement e) => J.Str(e, "title", "Document");
    /// <summary>
    /// The subtitle is the document type name.
    /// </summary>
    private static string? MediaSubtitle(JsonElement e) => J.Str(e, "documentTypeName");
    /// <summary>
    /// Always one of two labels, chosen by the store-publish flag.
    /// </summary>
    private static string? MediaStatus(JsonElement e) => J.Bool(e, "isPublishedToStore") ? "Published" : "Not published";

    /// <summary>
    /// Brand name and slug are joined through Join.
    /// </summary>
    private static string? BrandSlugSubtitle(JsonElement e) => Join(new[] { J.Str(e, "brandName"), J.Str(e, "slug") });

    // Stock on hand, by warehouse
    private static string? StockByWarehouseTitle(JsonElement e) => J.Str(e, "warehouseName", "—");
    /// <summary>
    /// The literal "Reserved " prefix is always present, even when the reserved quantity is zero.
    /// </summary>
    private static string? StockByWarehouseSubtitle(JsonElement e) => "Reserved " + Fmt.Num(J.Dec(e, "reservedQuantity"));
    /// <summary>
    /// Quantity text from currentQuantity.
    /// </summary>
    private static string? StockByWarehouseQuantity(JsonElement e) => Fmt.Num(J.Dec(e, "currentQuantity"));

    // Stock on hand, by product
    private static string? StockByProductTitle(JsonElement e) => J.Str(e, "productName", "—");
    /// <summary>
    /// The warehouse name alone forms the subtitle.
    /// </summary>
    private static string? StockByProductSubtitle(JsonElement e) => J.Str(e, "warehouseName");
    /// <summary>
    /// Same quantity field as the by-warehouse view.
    /// </summary>
    private static string? StockByProductQuantity(JsonElement e) => Fmt.Num(J.Dec(e, "currentQuantity"));

    // Stock movements
    private static string? StockMovementTitle(JsonElement e) => Join(new[] { J.Str(e, "transactionType"), J.Str(e, "productName") });
    private static string? StockMovementSubtitle(JsonElement e) =>
        Join(new[] { J.Str(e, "warehouseName"), Fmt.Date(J.Date(e, "transactionDate")), J.Str(e, "referenceDocumentNo") });
    /// <summary>
    /// The quantity is formatted as given, with no sign or unit added.
    /// </summary>
    private static string? StockMovementQuantity(JsonElement e) => Fmt.Num(J.Dec(e, "quantity"));

    // Stock adjustments
    private static string? AdjustmentTitle(JsonElement e) => Join(new[] { J.Str(e, "documentNo"), J.Str(e, "productName") });
    private static string? AdjustmentSubtitle(JsonElement e) =>
        Join(new[] { J.Str(e, "warehouseName"), J.Str(e, "adjustmentType"), Fmt.Date(J.Date(e, "documentDate")) });
    /// <summary>
    /// Quantity text from the quantity field.
    /// </summary>
    private static string? AdjustmentQuantity(JsonElement e) => Fmt.Num(J.Dec(e, "quantity"));
    /// <summary>
    /// Shows the raw document status.
    /// </summary>
    private static string? AdjustmentStatus(JsonElement e) => J.Str(e, "documentStatus");
    /// <summary>
    /// Editable only when the status equals "Draft", ignoring case. A null status becomes "", so it
    /// is not editable.
    /// </summary>
    private static bool AdjustmentEditable(JsonElement e) => (J.Str(e, "documentStatus") ?? "").Equals("Draft", System.StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Deletable unless the status contains "Posted" anywhere, ignoring case. "Draft" and
    /// "Approved" pass, "Posted" does not, and a null status counts as deletable.
    /// </summary>
    private static bool AdjustmentDeletable(JsonElement e) => !(J.Str(e, "documentStatus") ?? "").Contains("Posted", System.StringComparison.OrdinalIgnoreCase);

    // Stock issues
    private static string? IssueTitle(JsonElement e) => Join(new[] { J.Str(e, "documentNo"), J.Str(e, "purpose") });
    private static string? IssueSubtitle(JsonElement e) =>
        Join(new[] { J.Str(e, "warehouseName"), J.Str(e, "employeeName"), Fmt.Date(J.Date(e, "documentDate")) });
    /// <summary>
    /// Money text built from totalAmount.
    /// </summary>
    private static string? IssueAmount(JsonElement e) => Fmt.Money(J.Dec(e, "totalAmount"), true);
    /// <summary>
    /// Shows the raw document status.
    /// </summary>
    private static string? IssueStatus(JsonElement e) => J.Str(e, "documentStatus");
    /// <summary>
    /// Same Draft-only rule as adjustments.
    /// </summary>
    private static bool IssueEditable(JsonElement e) => (J.Str(e, "documentStatus") ?? "").Equals("Draft", System.StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Same rule as adjustments: blocked once the status contains "Posted".
    /// </summary>
    private static bool IssueDeletable(JsonElement e) => !(J.Str(e, "documentStatus") ?? "").Contains("Posted", System.StringComparison.OrdinalIgnoreCase);

    // Stock reservations
    private static string? ReservationTitle(JsonElement e) => J.Str(e, "productName", "—");
    private static string? ReservationSubtitle(JsonElement e) =>
        Join(new[] { J.Str(e, "warehouseName"), J.Str(e, "referenceDocumentType"), Fmt.Date(J.Date(e, "reservedOn")) });
    /// <summary>
    /// Quantity text from reservedQuantity.
    /// </summary>
    private static string? ReservationQuantity(JsonElement e) => Fmt.Num(J.Dec(e, "reservedQuantity"));
    /// <summary>
    /// Shows the raw status text.
    /// </summary>
    private static string? ReservationStatus(JsonElement e) => J.Str(e, "status");

    // Batches and serials
    private static string? BatchTitle(JsonElement e) => Join(new[] { J.Str(e, "productName"), J.Str(e, "batchNo") ?? J.Str(e, "serialNo") });
    /// <summary>
    /// Null when the row has no expiry date, so undated batches have no subtitle.
    /// </summary>
    private static string? BatchSubtitle(JsonElement e) => J.Date(e, "expiryDate") is { } expiry ? "Expires " + Fmt.Date(expiry) : null;
    /// <summary>
    /// Null when the quantity key is absent, which keeps a missing quantity apart from a recorded
    /// zero.
    /// </summary>
    private static string? BatchQuantity(JsonElement e) => J.Has(e, "quantity") ? Fmt.Num(J.Dec(e, "quantity")) : null;
    /// <summary>
    /// Shows the raw status text.
    /// </summary>
    private static string? BatchStatus(JsonElement e) => J.Str(e, "status");

    /// <summary>
    /// Generic title from the product name, with "—" passed as the fallback.
    /// </summary>
    private static string? ProductNameTitle(JsonElement e) => J.Str(e, "productName", "—");
}
