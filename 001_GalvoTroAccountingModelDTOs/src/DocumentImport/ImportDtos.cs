namespace GalvoTro.Accounting.Model.DTOs.DocumentImport;

/// <summary>
/// Defaults: PartyType "-", DocumentType "Auto" and IsActive true, so a request that omits them
/// still carries a value.
/// </summary>
public sealed record SaveImportTemplateRequest
{
    public int? Id { get; init; }
    public string TemplateName { get; init; } = "";
    public string PartyType { get; init; } = "-";
    public int? CustomerId { get; init; }
    public int? VendorId { get; init; }
    public string DocumentType { get; init; } = "Auto";
    public string? Instructions { get; init; }
    /// <summary>
    /// Optional; null is allowed, so a template may carry no hints at all.
    /// </summary>
    public Dictionary<string, string>? FieldHints { get; init; }
    public bool PricesIncludeTax { get; init; }
    public int? DefaultWarehouseId { get; init; }
    public int? DefaultTaxCodeId { get; init; }
    public int? DefaultUomId { get; init; }
    public string? PreferredProviderCode { get; init; }
    public bool IsActive { get; init; } = true;
}

/// <summary>The extracted document as an editable draft. Masters the document refers to are matched by
/// name — never invented. Anything unmatched is listed under <see cref="Issues" />.</summary>
public sealed class ImportDraft
{
    public string DocumentType { get; set; }                  // detected kind (PurchaseOrder/Invoice/CreditNote/DebitNote)
    public string ProviderUsed { get; set; }                  // which AI provider actually read it
    public string? ModelUsed { get; set; }
    public int? TemplateId { get; set; }
    public string? TemplateName { get; set; }
    public string ReadMode { get; set; } = "Text";             // Text | Image

    // ---- party ----
    public int? PartyId { get; set; }
    public int? RfqId { get; set; }
    public string? PartyName { get; set; }
    public string? PartyGstin { get; set; }
    public string? PartyMatchedBy { get; set; }               // GSTIN | Name | null if not auto-matched
    /// <summary>
    /// What the document itself printed, kept next to the party fields above, which hold the
    /// matched or edited party.
    /// </summary>
    public string? DetectedPartyName { get; set; }
    public string? DetectedPartyGstin { get; set; }
    public decimal PartyMatchScore { get; set; }

    // ---- detected kind ----
    public string? DetectedDocumentType { get; set; }
    public bool TypeCertain { get; set; }
    public string? TypeReason { get; set; }

    // ---- header ----
    public string? DocumentNo { get; set; }
    public string? ExternalDocumentNo { get; set; }
    public DateOnly? ExternalDocumentDate { get; set; }
    /// <summary>
    /// Defaults to the server's local date when the draft is constructed, not the document's date.
    /// </summary>
    public DateOnly DocumentDate { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    public DateOnly? DueDate { get; set; }
    /// <summary>Reference to an earlier document — filled on Credit/Debit notes.</summary>
    public string? ReferenceNo { get; set; }
    public DateOnly? ReferenceDate { get; set; }
    public int? ReferenceDocumentId { get; set; }
    public string? Reason { get; set; }
    public int? PlaceOfSupplyStateId { get; set; }
    public string? PlaceOfSupplyStateName { get; set; }
    public bool IsIntraState { get; set; }
    public bool IsReverseCharge { get; set; }
    public int? WarehouseId { get; set; }
    public string? Notes { get; set; }

    // ---- tax & totals ----
    public bool PricesIncludeTax { get; set; }                // the PO writes rates already GST-inclusive
    public bool PricesConverted { get; set; }                 // those rates were stripped back to taxable rate
    /// <summary>
    /// A choice of "Auto", "Intra" or "Inter" stored as a string. The bool IsIntraState above is
    /// held separately from it.
    /// </summary>
    public string TaxTypeOverride { get; set; } = "Auto";      // Auto | Intra | Inter
    /// <summary>
    /// Totals as printed on the document, held apart from the figures computed from the lines
    /// below, so both can be seen side by side.
    /// </summary>
    public decimal PrintedSubTotal { get; set; }
    public decimal PrintedTaxTotal { get; set; }
    public decimal PrintedGrandTotal { get; set; }
    public decimal TotalCharges { get; set; }
    public decimal RoundOff { get; set; }
    // Computed from the lines.
    public decimal SubTotal { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal TotalCgst { get; set; }
    public decimal TotalSgst { get; set; }
    public decimal TotalIgst { get; set; }
    public decimal TotalCess { get; set; }
    public decimal GrandTotal { get; set; }

    /// <summary>
    /// Both lists start empty rather than null, so a new draft can be enumerated at once.
    /// </summary>
    public List<ImportDraftLine> Lines { get; set; } = [];
    public List<ImportIssue> Issues { get; set; } = [];
}

public sealed class ImportDraftLine
{
    public int SortOrder { get; set; }
    public string? ItemCode { get; set; }
    public string? Description { get; set; }
    public string? HsnSac { get; set; }
    public int? HsnSacId { get; set; }
    public decimal Quantity { get; set; }
    public string? UomText { get; set; }
    public int? UomId { get; set; }
    public decimal Rate { get; set; }
    public decimal DiscountPercentage { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal TaxPercentage { get; set; }
    public int? TaxCodeId { get; set; }
    public string? TaxCodeName { get; set; }
    public string? UomName { get; set; } // resolved match
    /// <summary>
    /// Per-line amounts, computed rather than read; the header totals above are computed from these
    /// lines.
    /// </summary>
    public decimal TaxableAmount { get; set; }
    public decimal CgstAmount { get; set; }
    public decimal SgstAmount { get; set; }
    public decimal IgstAmount { get; set; }
    public decimal CessAmount { get; set; }
    public decimal NetAmount { get; set; }
    public int? WarehouseId { get; set; }
    public int? ProductId { get; set; }
    public string? ProductName { get; set; }   // resolved match
    public decimal MatchScore { get; set; }
    /// <summary>Matched · Created · Unmatched.</summary>
    public string MatchStatus { get; set; } = "Unmatched";
}

/// <summary>
/// Severity and Field are free text; nothing here restricts their values.
/// </summary>
public sealed record ImportIssue(string Severity, string Field, string Message);

/// <summary>
/// Identifies the created document by its type, id and number.
/// </summary>
public sealed record ConvertImportResult(string DocumentType, int DocumentId, string DocumentNo);

/// <summary>A step of an import in progress, reported until the finished <see cref="ImportDraft" /> arrives.</summary>
public sealed record ImportProgressInfo(string Stage);

/// <summary>Create the missing master(s) a draft references — quick, deliberately minimal. The client
/// sends back the edited draft and matches again.</summary>
public sealed class CreateMissingRequest
{
    public ImportDraft Draft { get; set; }
    public bool CreateParty { get; set; }
    public bool CreateProducts { get; set; }
    /// <summary>Optional per-line opt-in (indexes) — null creates every missing product.</summary>
    public List<int>? OnlyLines { get; set; }
    public string? PartyName { get; set; }    // overrides the detected vendor name when given
}

public sealed class CreateMissingResult
{
    public ImportDraft Draft { get; set; }
    public List<string> Created { get; set; } = [];
}

/// <summary>Options for running a document through Document Import — the single shared pipeline.</summary>
public sealed class ImportProcessOptions
{
    /// <summary>Create missing customer/vendor and product masters (Document Import only).</summary>
    public bool CreateParty { get; set; } = true;
    public bool CreateProducts { get; set; } = true;
    /// <summary>Enable auto-create when the user did not set it explicitly.</summary>
    public bool AutoCreate { get; set; }
    public int? TemplateId { get; set; }
    /// <summary>"Auto" or a document type to read as.</summary>
    public string DocumentType { get; set; } = "Auto";
    public string? ProviderCode { get; set; }
}

/// <summary>What an import run produced · a confidently read document is created on
/// the spot; anything uncertain is parked for manual review with its reasons recorded.</summary>
public sealed class ImportProcessResult
{
    /// <summary>Created · NeedsReview · Failed.</summary>
    public string Status { get; set; } = "NeedsReview";
    public ImportDraft? Draft { get; set; }
    /// <summary>
    /// Holds the created document, if any, next to the draft it came from.
    /// </summary>
    public ConvertImportResult? Document { get; set; }
    /// <summary>Masters created inline during the run, e.g. a product only the document knew of.</summary>
    public List<string> CreatedMasters { get; set; } = [];
    public List<string> Reasons { get; set; } = [];
}
