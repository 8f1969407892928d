using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Every <c>decimal</c> in the schema is stored as a scaled integer: quantities by
/// <c>QuantityScale</c> (<c>3.5 kg</c> is the integer <c>3500</c>), rates and prices by 10000,
/// and every other amount by 100.
/// </summary>
public sealed class MiniDbContext : DbContext
{
    /// <summary>
    /// The scale quantities are stored at.
    /// </summary>
    public const int QuantityScale = 1000;

    public MiniDbContext(DbContextOptions<MiniDbContext> options) : base(options) { }

    public DbSet<Company> Companies => Set<Company>();
    public DbSet<Product> Products => Set<Product>();
    public DbSet<Customer> Customers => Set<Customer>();
    public DbSet<SalesInvoice> SalesInvoices => Set<SalesInvoice>();
    public DbSet<SalesInvoiceLine> SalesInvoiceLines => Set<SalesInvoiceLine>();
    public DbSet<StockTransaction> StockTransactions => Set<StockTransaction>();
    public DbSet<NumberSeries> NumberSeries => Set<NumberSeries>();
    public DbSet<AppValue> AppValues => Set<AppValue>();
    public DbSet<Vendor> Vendors => Set<Vendor>();
    public DbSet<PurchaseInvoice> PurchaseInvoices => Set<PurchaseInvoice>();
    public DbSet<PurchaseInvoiceLine> PurchaseInvoiceLines => Set<PurchaseInvoiceLine>();
    public DbSet<MoneyEntry> MoneyEntries => Set<MoneyEntry>();
    public DbSet<MoneyAllocation> MoneyAllocations => Set<MoneyAllocation>();
    public DbSet<ActivityLog> ActivityLogs => Set<ActivityLog>();

    /// <summary>
    /// Stores a decimal as a long multiplied by <paramref name="scale"/>, rounding half away from zero.
    /// </summary>
    static ValueConverter<decimal, long> Scaled(int scale) => new(
        v => (long)Math.Round(v * scale, 0, MidpointRounding.AwayFromZero),
        v => (decimal)v / scale);

    protected override void OnModelCreating(ModelBuilder b)
    {
        b.Entity<AppValue>().HasKey(x => x.Key);

        // The numbers documents are issued under and the codes people type — unique, so two
        // records cannot share one and every lookup finds exactly one.
        b.Entity<Product>().HasIndex(x => x.ProductCode).IsUnique();
        // A barcode is unique among live products only; products without one are left out.
        b.Entity<Product>().HasIndex(x => x.Barcode).IsUnique()
            .HasFilter("\"Barcode\" IS NOT NULL AND \"IsDeleted\" = 0");
        b.Entity<Product>().HasIndex(x => x.ProductName);
        b.Entity<Customer>().HasIndex(x => x.CustomerCode).IsUnique();

        b.Entity<SalesInvoice>().HasIndex(x => x.DocumentNo).IsUnique();
        // A repeated submission of the same draft fails on this index instead of posting a second
        // invoice.
        b.Entity<SalesInvoice>().HasIndex(x => x.ClientRequestId).IsUnique();
        b.Entity<SalesInvoice>().HasIndex(x => x.DocumentDate);
        // Restrict: deleting a customer that still has invoices fails, and so does deleting an
        // invoice that still has lines.
        b.Entity<SalesInvoice>().HasOne(x => x.Customer).WithMany()
            .HasForeignKey(x => x.CustomerId).OnDelete(DeleteBehavior.Restrict);
        b.Entity<SalesInvoice>().HasMany(x => x.Lines).WithOne()
            .HasForeignKey(x => x.SalesInvoiceId).OnDelete(DeleteBehavior.Restrict);

        b.Entity<StockTransaction>().HasIndex(x => x.ProductId);
        // One number series per prefix in each financial year.
        b.Entity<NumberSeries>().HasIndex(x => new { x.Prefix, x.FinancialYear }).IsUnique();
        b.Entity<Vendor>().HasIndex(x => x.VendorCode).IsUnique();

        b.Entity<PurchaseInvoice>().HasIndex(x => x.DocumentNo).IsUnique();
        b.Entity<PurchaseInvoice>().HasIndex(x => x.ClientRequestId).IsUnique();
        b.Entity<PurchaseInvoice>().HasIndex(x => x.DocumentDate);
        b.Entity<PurchaseInvoice>().HasOne(x => x.Vendor).WithMany()
            .HasForeignKey(x => x.VendorId).OnDelete(DeleteBehavior.Restrict);
        b.Entity<PurchaseInvoice>().HasMany(x => x.Lines).WithOne()
            .HasForeignKey(x => x.PurchaseInvoiceId).OnDelete(DeleteBehavior.Restrict);

        b.Entity<MoneyEntry>().HasIndex(x => new { x.Kind, x.PartyId });
        b.Entity<MoneyEntry>().HasMany(x => x.Allocations).WithOne()
            .HasForeignKey(x => x.MoneyEntryId).OnDelete(DeleteBehavior.Restrict);
        b.Entity<MoneyAllocation>().HasIndex(x => x.InvoiceId);
        b.Entity<ActivityLog>().HasIndex(x => x.At);

        // Runs after every entity is configured, so decimals on all mapped types get a converter.
        foreach (var entity in b.Model.GetEntityTypes())
        {
            foreach (var property in entity.GetProperties())
            {
                // Nullable decimals are scaled the same way.
                if (property.ClrType != typeof(decimal) && property.ClrType != typeof(decimal?)) continue;
                // Matched by property name only, on every entity: 3.5 Quantity is stored as 3500,
                // Rate 12.34567 as 123457 (12.3457), any other amount 2.345 as 235 (2.35).
                int scale = property.Name switch
                {
                    "Quantity" or "OpeningStock" => QuantityScale,
                    "Rate" or "SalesPrice" or "CostPrice" or "Mrp" => 10000,
                    _ => 100,
                };
                // An amount whose scaled value does not fit in a long throws OverflowException on
                // the cast when it is saved; at 10000 the limit is about 9.2e14.
                property.SetValueConverter(Scaled(scale));
            }
        }
    }
}
