namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>
/// Values for the per-line / per-invoice <c>DiscountSource</c> stamp.
///
/// Values:
///   "Policy"  — discount from a discount policy
///   "Product" — discount entered on the line
///   "Party"   — discount from the party
///   "Manual"  — header-level discount override
///   "None"    — no discount applied
/// </summary>
public static class DiscountSources
{
    /// <summary>
    /// These strings are the stamp values themselves; changing one changes what gets stamped, not
    /// only the constant name.
    /// </summary>
    public const string Policy  = "Policy";
    public const string Product = "Product";
    public const string Party   = "Party";
    public const string Manual  = "Manual";
    public const string None    = "None";
}
