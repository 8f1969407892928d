namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// Confirmation body for wiping a company's data.
/// The caller must supply the company code as a typed confirmation — this
/// makes the operation intentional and prevents accidental data loss.
/// </summary>
public sealed record ConfirmWipeRequest
{
    /// <summary>
    /// The exact company code that must match the company being wiped.
    /// E.g. if the company code is "DEFAULT", this field must be "DEFAULT".
    /// </summary>
    public string ConfirmCode { get; init; } = string.Empty;
}
