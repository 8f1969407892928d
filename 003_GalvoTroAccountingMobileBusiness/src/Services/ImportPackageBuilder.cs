using System.IO.Compression;
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>One template field as the import page draws it, with the header words a file may use for it.</summary>
public sealed record ImportFieldDef(string Key, string Label, bool Required = false, string? Help = null, params string[] Aliases)
{
    public string? Hint => Help;
}

/// <summary>One kind of file this phone can bring into the books, in the words the page shows.</summary>
public sealed record ImportKind(
    string Key,
    string Title,
    string Icon,
    string Color,
    string Description,
    bool NeedsFinancialYear,
    bool NeedsOpeningDate,
    IReadOnlyList<ImportFieldDef> Fields);
