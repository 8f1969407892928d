namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Projection used for the line-items panel on the PO detail view. Only the
/// columns the grid actually renders.
/// </summary>
public sealed record PurchaseOrderLineListItem
{
    public int Id { get; init; }
    public int SortOrder { get; init; }
    /// <summary>
    /// null! only silences the nullable warning; the name stays null unless an initializer sets it.
    /// </summary>
    public string ProductName { get; init; } = null!;
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
}
