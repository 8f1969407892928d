namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// The plain words that describe one report.
/// </summary>
public sealed record BiReportInfo(
    string Key,
    string Group,
    string Title,
    string Question,
    IReadOnlyList<BiReportNeed> Needs,
    string HowToRead
);
