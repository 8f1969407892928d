namespace GalvoTro.Accounting.Model.Printing;

/// <summary>
/// A print paper size, described by its page dimensions plus a column count.
/// Adding a new size is adding one row here.
///
/// HeightMm is 0 for continuous rolls.
/// </summary>
public sealed record PrintPaper(string Code, string Title, int WidthMm, int HeightMm, int Columns)
{
    /// <summary>Full A4, portrait — the default document height.</summary>
    public static readonly PrintPaper A4 = new("a4", "A4 sheet (210 × 297 mm)", 210, 297, 0);

    /// <summary>A5, portrait — exactly half an A4 sheet.</summary>
    public static readonly PrintPaper A5 = new("a5", "A5 · half A4, tall (148 × 210 mm)", 148, 210, 0);

    /// <summary>Half an A4 sheet, wide.</summary>
    public static readonly PrintPaper HalfA4Wide = new("a5l", "Half A4 · wide (210 × 148 mm)", 210, 148, 0);

    /// <summary>110 mm roll.</summary>
    public static readonly PrintPaper Roll110 = new("110", "110 mm roll (4 inch)", 110, 0, 64);

    /// <summary>80 mm roll.</summary>
    public static readonly PrintPaper Roll80 = new("80", "80 mm roll (3 inch)", 80, 0, 48);

    /// <summary>58 mm roll.</summary>
    public static readonly PrintPaper Roll58 = new("58", "58 mm roll (2 inch)", 58, 0, 32);

    /// <summary>Every known size.</summary>
    public static readonly IReadOnlyList<PrintPaper> All = [A4, A5, HalfA4Wide, Roll110, Roll80, Roll58];

    /// <summary>Looks a paper up by code; falls back to A4 for anything unknown.</summary>
    public static PrintPaper Find(string? code) =>
        All.FirstOrDefault(p => string.Equals(p.Code, code, StringComparison.OrdinalIgnoreCase)) ?? A4;

    /// <summary>True for continuous rolls.</summary>
    public bool IsRoll => HeightMm == 0;
}
