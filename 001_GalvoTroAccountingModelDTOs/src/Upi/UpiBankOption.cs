namespace GalvoTro.Accounting.Model.DTOs.Upi;

/// <summary>A bank account UPI collections can be routed to (donation picker).</summary>
public sealed record UpiBankOption
{
    /// <summary>
    /// Name and HolderName default to empty rather than null when not set.
    /// </summary>
    public int Id { get; init; }
    public string Name { get; init; } = "";
    public string HolderName { get; init; } = "";
}
