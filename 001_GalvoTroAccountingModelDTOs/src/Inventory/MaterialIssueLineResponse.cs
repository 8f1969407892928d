/// <summary>
/// File: MaterialIssueLineResponse.cs
/// Path: TalvoNix.Accounting.Model/DTOs/Inventory/MaterialIssueLineResponse.cs
/// Date: 2026-02-24
/// Description: Response record for a material issue line.
/// </summary>
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>Material issue line in API responses.</summary>
public sealed record MaterialIssueLineResponse
{
    /// <summary>Line ID.</summary>
    public int Id { get; init; }

    /// <summary>Product ID.</summary>
    public int ProductId { get; init; }

    /// <summary>Product name.</summary>
    public string? ProductName { get; init; }

    /// <summary>Product code.</summary>
    public string? ProductCode { get; init; }

    /// <summary>Quantity issued.</summary>
    public decimal Quantity { get; init; }

    /// <summary>Rate per unit.</summary>
    public decimal Rate { get; init; }

    /// <summary>Line total amount.</summary>
    public decimal Amount { get; init; }

    /// <summary>Expense/Cost of Goods Issued account ID.</summary>
    public int? ExpenseAccountId { get; init; }

    /// <summary>Expense account name.</summary>
    public string? ExpenseAccountName { get; init; }

    /// <summary>Remarks.</summary>
    public string? Remarks { get; init; }
}
