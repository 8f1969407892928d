namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Represents a purchase receipt document that captures the receipt of goods based on a vendor or an optional purchase order
/// reference.
/// </summary>
/// <remarks>PurchaseReceiptResponse contains details about the receipt document, including vendor, warehouse,
/// document date, reference numbers, receipt status, and notes. It can be used to retrieve or display information about
/// individual purchase receipts within an application or API context.</remarks>
public sealed record PurchaseReceiptResponse
{
    // This DTO represents a single purchase receipt document that is created while the goods are being received.
    // It is not tied only to a Purchase Order. A receipt can be created from a PO, but it can also be created
    // directly for a vendor when the company receives goods from someone else.
    public int Id { get; init; }

    // Company that owns this purchase receipt.
    public int CompanyId { get; init; }

    // Branch (store/location) where the goods are received. Optional because the receipt may be associated
    // with the company-level stock only.
    public int? BranchId { get; init; }

    // The receipt number / reference expected on the incoming document, invoice, or internal receiving note.
    public string DocumentNo { get; init; } = null!;

    // The date the receipt document was entered or received in the system.
    public DateOnly DocumentDate { get; init; }

    // Optional link back to the purchase order. This lets the system show how and where the goods came from,
    // but keeps the receipt richer than a purchase-order-only design.
    public int? PurchaseOrderId { get; init; }

    // Convenience display value for the linked purchase order number.
    public string? PurchaseOrderNo { get; init; }

    // Vendor/supplier from which the goods were received. This remains the key party even when no purchase
    // order exists.
    public int VendorId { get; init; }

    // Convenience display value for the vendor.
    public string VendorName { get; init; } = null!;

    // Warehouse where the goods were physically received.
    public int? WarehouseId { get; init; }

    // Convenience display value for the warehouse.
    public string? WarehouseName { get; init; }

    // Overall receiving state of the document.
    public string ReceiptStatus { get; init; } = null!;

    // Optional internal comments, supplier remarks, or receiving notes.
    public string? Notes { get; init; }

    // True when this receipt record is active.
    public bool IsActive { get; init; }

    // Concurrency token used to prevent two users from silently overwriting the same receipt.
    public byte[] RowVersion { get; init; } = null!;
};

/// <summary>
/// Represents a summary entry for a purchase receipt, providing key details about a received purchase order.
/// </summary>
/// <remarks>This record is typically used to display purchase receipt information in lists or summaries, such as
/// in API responses for purchase order tracking. All properties are immutable after creation.</remarks>
public sealed record PurchaseReceiptListItem
{
    // Lightweight row used by list screens where the caller does not need full receipt detail.
    public int Id { get; init; }

    // Human-readable receipt number shown in the UI.
    public string DocumentNo { get; init; } = null!;

    // Document date of the receipt.
    public DateOnly DocumentDate { get; init; }

    // Display name of the vendor the goods came from.
    public string VendorName { get; init; } = null!;

    // Current receiving status.
    public string ReceiptStatus { get; init; } = null!;

    // Optional link to the related purchase order number.
    public string? PurchaseOrderNo { get; init; }

    // Optional warehouse display name.
    public string? WarehouseName { get; init; }

    // True when the row is active.
    public bool IsActive { get; init; }
};

/// <summary>
/// Represents a request to create a new purchase receipt, encapsulating all required information for the operation.
/// </summary>
/// <remarks>Use this record to specify the details required for creating a purchase receipt, such as document
/// information, vendor and warehouse references, and status. All properties are immutable and must be set at
/// construction.</remarks>
public sealed record CreatePurchaseReceiptRequest
{
    // Optional branch. Keep this nullable so receipts can exist at company level when needed.
    public int? BranchId { get; init; }

    // Receipt number of the new document.
    public string DocumentNo { get; init; } = null!;

    // Document date of the new receipt.
    public DateOnly DocumentDate { get; init; }

    // Optional link to a purchase order.
    public int? PurchaseOrderId { get; init; }

    // Receipt must still be attached to a vendor because payables and reporting need the supplier reference.
    public int VendorId { get; init; }

    // Optional warehouse for the incoming goods.
    public int? WarehouseId { get; init; }

    // Receiving status the new receipt starts with.
    public string ReceiptStatus { get; init; } = null!;

    // Optional internal or supplier remarks.
    public string? Notes { get; init; }

    // Whether the new receipt is active.
    public bool IsActive { get; init; }
};
