/*
 * Builds the next numbered code for a prefix from the existing codes, and trims text, turning
 * blank text into null.
 */
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

internal static class Codes
{
    public static async Task<string> NextAsync(IQueryable<string> codes, string prefix, CancellationToken ct)
    {
        // A suffix that fails to parse counts as 0, and no matching codes gives 0; for example,
        // "INV00007" and "INV12" give 12.
        int highest = (await codes.Where(c => c.StartsWith(prefix)).ToListAsync(ct))
            .Select(c => int.TryParse(c.AsSpan(prefix.Length), out int number) ? number : 0).DefaultIfEmpty(0).Max();
        // Pads the number to five digits, so a highest of 12 becomes "INV00013".
        return $"{prefix}{highest + 1:00000}";
    }

    public static string Clean(string text)
    {
        if (!string.IsNullOrWhiteSpace(text))
        {
            return text.Trim();
        }
        return null;
    }
}
