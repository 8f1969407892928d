namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// A product with its stock-in-hand, for the products list.
/// </summary>
/// <param name="Product">The product.</param>
/// <param name="Stock">The stock-in-hand.</param>
public sealed record ProductListItem(Product Product, decimal Stock);
