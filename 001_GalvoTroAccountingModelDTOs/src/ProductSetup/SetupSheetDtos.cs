/*
 * Shapes the data a bulk setup grid exchanges for products and parties: rows to show with their
 * issues, option lists that fill the grid's choice cells, change rows sent back, and a result for
 * each row saved. A SetupSaveRequest wraps a list of ProductSetupChange or PartySetupChange. The
 * matching SetupSaveResponse counts saved and failed rows and lists field-level errors for each
 * row. Row and change types both carry Id and RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.ProductSetup;

/// <summary>One product row as the setup grid edits it: the fields that may be
/// bulk-corrected, plus every row so the exception list judges against what
/// actually needs fixing.</summary>
public sealed class ProductSetupRow
{
    public int Id { get; set; }
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public bool IsService { get; set; }
    public bool StockTracked { get; set; }
    public bool SaleAllowed { get; set; }
    public string? ExpenseRecognitionMethod { get; set; }
    public int? CategoryId { get; set; }
    public int? UomId { get; set; }
    public string? HsnCode { get; set; }
    public int? TaxCodeId { get; set; }
    public bool NoTax { get; set; }
    public decimal? SalesPrice { get; set; }
    public decimal? PurchasePrice { get; set; }
    public string? SalesLedger { get; set; }
    public string? PurchaseLedger { get; set; }
    public string? InventoryLedger { get; set; }
    public string? ExpenseLedger { get; set; }
    public bool HasStock { get; set; }
    public decimal StockQuantity { get; set; }
    public byte[] RowVersion { get; set; } = [];
    /// <summary>
    /// Starts empty and holds the SetupIssue entries found for this row.
    /// </summary>
    public List<SetupIssue> Issues { get; set; } = new();
}

/// <summary>
/// The party counterpart of ProductSetupRow, with registration, address, ledger and payment-term
/// fields and its own Issues list.
/// </summary>
public sealed class PartySetupRow
{
    public int Id { get; set; }
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public bool IsRegistered { get; set; }
    public string? Gstin { get; set; }
    public string? AddressLine1 { get; set; }
    public string? City { get; set; }
    public int? StateId { get; set; }
    public string? PinCode { get; set; }
    public string? Ledger { get; set; }
    public int? PaymentTermId { get; set; }
    public int? CreditDays { get; set; }
    public byte[] RowVersion { get; set; } = [];
    public List<SetupIssue> Issues { get; set; } = new();
}

/// <summary>The choices a control cell may take — a fixed list from the server,
/// never free text.</summary>
public sealed class SetupOption
{
    public int Id { get; set; }
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
}

/// <summary>
/// Gathers every option list the grid needs in one object. Each list starts empty rather than null,
/// while DefaultWarehouseId and FinancialYearName stay null until set.
/// </summary>
public sealed class SetupLookups
{
    public int? DefaultWarehouseId { get; set; }
    public string? FinancialYearName { get; set; }

    public List<SetupOption> Units { get; set; } = new();
    public List<SetupOption> TaxCodes { get; set; } = new();
    public List<SetupOption> HsnCodes { get; set; } = new();
    public List<SetupOption> Ledgers { get; set; } = new();
    public List<SetupOption> Categories { get; set; } = new();
    public List<SetupOption> Brands { get; set; } = new();
    public List<SetupOption> States { get; set; } = new();
    public List<SetupOption> PaymentTerms { get; set; } = new();
    public List<SetupOption> Warehouses { get; set; } = new();
}

/// <summary>One corrected product row.</summary>
public sealed class ProductSetupChange
{
    public int Id { get; set; }
    public int? CategoryId { get; set; }
    public int? UomId { get; set; }
    public string? HsnCode { get; set; }
    public int? TaxCodeId { get; set; }
    public decimal? SalesPrice { get; set; }
    public decimal? PurchasePrice { get; set; }
    public string? SalesLedger { get; set; }
    public string? PurchaseLedger { get; set; }
    public string? InventoryLedger { get; set; }
    public string? ExpenseLedger { get; set; }
    /// <summary>
    /// Opening quantity, rate and warehouse have no field on ProductSetupRow, which only reports
    /// HasStock and StockQuantity.
    /// </summary>
    public decimal? OpeningQuantity { get; set; }
    public decimal? OpeningRate { get; set; }
    public int? WarehouseId { get; set; }
    public byte[] RowVersion { get; set; } = [];
}

public sealed class PartySetupChange
{
    public int Id { get; set; }
    /// <summary>
    /// Nullable, unlike the plain bool on PartySetupRow, so a change can carry no value for this
    /// flag.
    /// </summary>
    public bool? IsRegistered { get; set; }
    public string? Gstin { get; set; }
    public string? AddressLine1 { get; set; }
    public string? City { get; set; }
    public int? StateId { get; set; }
    public string? PinCode { get; set; }
    public string? Ledger { get; set; }
    /// <summary>
    /// A plain bool, so it stays false unless the sender sets it. PartySetupRow has no matching
    /// field.
    /// </summary>
    public bool CreateLedger { get; set; }
    public int? PaymentTermId { get; set; }
    public int? CreditDays { get; set; }
    public byte[] RowVersion { get; set; } = [];
}

/// <summary>
/// Generic, so one envelope serves both product and party changes. Rows starts as an empty list.
/// </summary>
public sealed class SetupSaveRequest<T>
{
    public List<T> Rows { get; set; } = new();
}

public sealed class SetupSaveResponse
{
    /// <summary>
    /// Saved and Failed are counts, while Rows carries the results one by one, identified by Id.
    /// </summary>
    public int Saved { get; set; }
    public int Failed { get; set; }
    public List<SetupRowResult> Rows { get; set; } = new();
}

public sealed class SetupRowResult
{
    public int Id { get; set; }
    public bool Success { get; set; }
    /// <summary>Empty when the row saved.</summary>
    public List<SetupRowError> Errors { get; set; } = new();
}

public sealed class SetupRowError
{
    /// <summary>
    /// Both strings default to empty. Field names the field that Message is about.
    /// </summary>
    public string Field { get; set; } = "";
    public string Message { get; set; } = "";
}
