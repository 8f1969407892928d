namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>A registered credit or debit note (GSTR-1 table 9B).</summary>
public sealed record Gstr1CdnItem
{
    public string? Gstin { get; init; }
    public string? PartyName { get; init; }
    public string NoteNo { get; init; } = "";
    public DateOnly NoteDate { get; init; }
    /// <summary>C for a credit note, D for a debit note.</summary>
    public string NoteType { get; init; } = "C";
    public string? PlaceOfSupply { get; init; }
    public decimal TaxRate { get; init; }
    public decimal TaxableValue { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal NoteValue { get; init; }
}

/// <summary>One HSN summary row (GSTR-1 table 12).</summary>
public sealed record Gstr1HsnItem
{
    public string HsnCode { get; init; } = "";
    public string? Description { get; init; }
    public string? Uqc { get; init; }
    public decimal TotalQuantity { get; init; }
    public decimal TaxRate { get; init; }
    public decimal TotalValue { get; init; }
    public decimal TaxableValue { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal CessAmount { get; init; }
}

/// <summary>Nil-rated, exempt and non-GST supplies (GSTR-1 table 8).</summary>
public sealed record Gstr1NilExemptSummary
{
    public decimal NilRated { get; init; }
    public decimal Exempted { get; init; }
    public decimal NonGst { get; init; }
}
