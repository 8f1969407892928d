using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>Items: search with stock, save, delete, and the stock in hand.</summary>
public sealed class ProductService
{
    private readonly MiniDatabase _database;
    private readonly LicenceService _licence;

    public ProductService(MiniDatabase database, LicenceService licence)
    {
        _database = database;
        _licence = licence;
    }

    /// <summary>Live items whose name, code or barcode holds the text, each with its stock in hand.</summary>
    public async Task<List<ProductListItem>> SearchAsync(string? text, int take = 200, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        IQueryable<Product> query = db.Products.AsNoTracking().Where(p => !p.IsDeleted);
        var term = Codes.Clean(text);
        if (term is not null)
        {
            // As for vendors: % and _ are stripped so typed text is never a LIKE wildcard.
            var like = $"%{term.Replace("%", "").Replace("_", "")}%";
            query = query.Where(p =>
                EF.Functions.Like(p.ProductName, like) ||
                EF.Functions.Like(p.ProductCode, like) ||
                (p.Barcode != null && EF.Functions.Like(p.Barcode, like)));
        }
        var products = await query.OrderBy(p => p.ProductName).Take(take).ToListAsync(ct);
        var stock = await StockAsync(db, products.Select(p => p.Id).ToList(), ct);
        return products.Select(p => new ProductListItem(p, p.OpeningStock + stock.GetValueOrDefault(p.Id))).ToList();
    }

    /// <summary>True when another live item has this name, ignoring case and surrounding spaces.</summary>
    public async Task<bool> NameExistsAsync(string name, int exceptId, CancellationToken ct = default)
    {
        var wanted = (name ?? "").Trim().ToUpper();
        await using var db = await _database.OpenAsync(ct);
        return await db.Products.AnyAsync(p => p.Id != exceptId && !p.IsDeleted && p.ProductName.ToUpper() == wanted, ct);
    }

    public async Task<Product> SaveAsync(Product product, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        product.ProductName = (product.ProductName ?? "").Trim();
        product.ProductCode = Codes.Clean(product.ProductCode)?.ToUpperInvariant() ?? "";
        product.Barcode = Codes.Clean(product.Barcode);
        product.Unit = Codes.Clean(product.Unit);
        product.HsnCode = Codes.Clean(product.HsnCode);

        if (product.ProductName.Length == 0)
            throw new ArgumentException("Enter the item's name.");
        if (product.SalesPrice < 0)
            throw new ArgumentException("The rate cannot be negative.");
        if (product.GstPercent is < 0 or > 100)
            throw new ArgumentException("GST is a percentage from 0 to 100.");

        await using var db = await _database.OpenAsync(ct);
        // The unique indexes would refuse these too, but with a message nobody can act on.
        if (product.Barcode is not null &&
            await db.Products.AnyAsync(p => p.Id != product.Id && !p.IsDeleted && p.Barcode == product.Barcode, ct))
            throw new ArgumentException("Another item has this barcode.");
        if (product.ProductCode.Length == 0)
            product.ProductCode = await Codes.NextAsync(db.Products.Select(p => p.ProductCode), "ITM", ct);
        else if (await db.Products.AnyAsync(p => p.Id != product.Id && p.ProductCode == product.ProductCode, ct))
            throw new ArgumentException("Another item has this code.");

        if (product.Id == 0)
        {
            db.Products.Add(product);
        }
        else
        {
            product.ModifiedOn = DateTime.UtcNow;
            db.Products.Update(product);
        }
        await db.SaveChangesAsync(ct);
        return product;
    }

    /// <summary>Soft-deletes an item; bills already made keep their lines.</summary>
    public async Task DeleteAsync(int id, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        await using var db = await _database.OpenAsync(ct);
        var product = await db.Products.FirstOrDefaultAsync(p => p.Id == id, ct)
            ?? throw new KeyNotFoundException("Item not found.");
        product.IsDeleted = true;
        product.DeletedOn = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// The sum of the live stock movements of each item, opening stock not included. Items with no
    /// movement are absent.
    /// </summary>
    public static async Task<Dictionary<int, decimal>> StockAsync(MiniDbContext db, List<int> ids, CancellationToken ct = default)
    {
        // Summed here rather than in SQL, since quantities are stored as scaled integers.
        var moves = await db.StockTransactions.AsNoTracking()
            .Where(s => ids.Contains(s.ProductId) && !s.IsDeleted)
            .Select(s => new { s.ProductId, s.Quantity })
            .ToListAsync(ct);
        return moves.GroupBy(m => m.ProductId).ToDictionary(g => g.Key, g => g.Sum(m => m.Quantity));
    }
}
