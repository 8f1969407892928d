namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// What a report needs from the imported data. Kinds is a comma-separated list, exposed split as KindList.
/// </summary>
public sealed record BiReportNeed(string What, string Kinds, string Columns, bool Required = true)
{
    /// <summary>
    /// Split again on every read; empty entries are kept, so empty Kinds gives one empty item.
    /// </summary>
    public IReadOnlyList<string> KindList => Kinds.Split(',', StringSplitOptions.TrimEntries);
}
