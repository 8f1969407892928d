namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// The header → supply-type classification a posted voucher lands on. Derived pure from
/// the buyer's state, the company's state and the tax-exempt flag — the same rule the
/// voucher-posting snapshot uses (see <c>ITaxService.ResolveSupplyTypeAsync</c>), so the
/// admin's preview matches what posts.
/// </summary>
public sealed class SupplyTypeDto
{
    /// <summary>
    /// True = intra-state supply (C - Local) → the voucher carries CGST + SGST.
    /// False = inter-state (C - Inter) → IGST. Null = indeterminate: the buyer or the
    /// company has no state on file (or the buyer is tax-exempt) → IGST, for review.
    /// </summary>
    public bool? IsIntraState { get; set; }

    /// <summary>
    /// Empty when the buyer has no state on file, one of the cases that leaves IsIntraState null.
    /// </summary>
    public int? PartyStateId { get; set; }
    public string? PartyStateName { get; set; }
    /// <summary>
    /// The company side carries only a name, with no state Id beside it.
    /// </summary>
    public string? CompanyStateName { get; set; }
}
