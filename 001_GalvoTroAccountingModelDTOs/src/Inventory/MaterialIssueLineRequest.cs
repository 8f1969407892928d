/// <summary>
/// File: MaterialIssueLineRequest.cs
/// Path: TalvoNix.Accounting.Model/DTOs/Inventory/MaterialIssueLineRequest.cs
/// Date: 2026-02-24
/// Description: Request record for creating/updating a material issue line.
/// </summary>
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>Material issue line input.</summary>
public sealed record MaterialIssueLineRequest
{
    /// <summary>Product to issue.</summary>
    public int ProductId { get; init; }

    /// <summary>Quantity to issue.</summary>
    public decimal Quantity { get; init; }

    /// <summary>Rate per unit.</summary>
    public decimal Rate { get; init; }

    /// <summary>Line total amount.</summary>
    public decimal Amount { get; init; }

    /// <summary>Expense/COGS account ID (nullable).</summary>
    public int? ExpenseAccountId { get; init; }

    /// <summary>Remarks.</summary>
    public string? Remarks { get; init; }
}
