namespace GalvoTro.Accounting.Model.DTOs.Upi;

/// <summary>A proof file attached to a collection.</summary>
public sealed record UpiProofDto
{
    /// <summary>The proof document's identifier.</summary>
    public int Id { get; init; }

    /// <summary>The original file name, as the user saved it.</summary>
    public string FileName { get; init; } = "";

    /// <summary>When the file was attached.</summary>
    public DateTime CreatedOn { get; init; }

    /// <summary>Who attached it.</summary>
    public string? CreatedBy { get; init; }

    /// <summary>Who read it, or null if it hasn't been read.</summary>
    public string? ReadBy { get; init; }

    /// <summary>What was read off it, or null if it wasn't read.</summary>
    public UpiProofReading? Reading { get; init; }
}

/// <summary>A UPI collection joined to its settings, its links, and the check trail.</summary>
public sealed record UpiCollectionDto
{
    /// <summary>The collection's identifier.</summary>
    public int Id { get; init; }

    /// <summary>The record's reference code.</summary>
    public string Reference { get; init; } = "";

    /// <summary>What the money is for.</summary>
    public string Purpose { get; init; } = "";

    /// <summary>The amount.</summary>
    public decimal Amount { get; init; }

    /// <summary>The collection's status.</summary>
    public string Status { get; init; } = "";

    /// <summary>Who confirmed it.</summary>
    public string? ConfirmedBy { get; init; }

    /// <summary>The UTR, if given.</summary>
    public string? Utr { get; init; }

    /// <summary>The name the UPI app reported.</summary>
    public string? PayerName { get; init; }

    /// <summary>The payer's UPI id, if known.</summary>
    public string? PayerUpiId { get; init; }

    /// <summary>A free note.</summary>
    public string? Note { get; init; }

    /// <summary>When it was logged.</summary>
    public DateTime CreatedOn { get; init; }

    /// <summary>Who logged it.</summary>
    public string? CreatedBy { get; init; }

    /// <summary>When it was confirmed.</summary>
    public DateTime? ConfirmedOn { get; init; }

    /// <summary>When it was verified.</summary>
    public DateTime? VerifiedOn { get; init; }

    /// <summary>Who verified it.</summary>
    public string? VerifiedBy { get; init; }

    /// <summary>Why it was rejected.</summary>
    public string? RejectReason { get; init; }

    /// <summary>The account that should receive the money.</summary>
    public int UpiAccountId { get; init; }

    /// <summary>The account's VPA.</summary>
    public string UpiId { get; init; } = "";

    /// <summary>The name the payer sees.</summary>
    public string PayeeName { get; init; } = "";

    /// <summary>How the collection is confirmed.</summary>
    public string ConfirmMode { get; init; } = "Manual";

    /// <summary>Whether a UTR is required to confirm.</summary>
    public bool RequireUtr { get; init; }

    /// <summary>The bank account's name.</summary>
    public string? BankName { get; init; }

    /// <summary>The bank account's last 4 digits.</summary>
    public string? AccountLast4 { get; init; }

    /// <summary>The customer, if linked at logging time.</summary>
    public int? CustomerId { get; init; }

    /// <summary>The customer's name, if linked at logging time.</summary>
    public string? CustomerName { get; init; }

    /// <summary>The POS bill, if linked at logging time.</summary>
    public int? PosBillId { get; init; }

    /// <summary>The bill number, if linked at logging time.</summary>
    public string? BillNo { get; init; }

    /// <summary>The Accounts receipt, if written at verification.</summary>
    public int? PaymentId { get; init; }

    /// <summary>The receipt number, if written at verification.</summary>
    public string? ReceiptNo { get; init; }

    /// <summary>Whether a bank statement line matched it.</summary>
    public bool MatchedOnStatement { get; init; }

    /// <summary>Number of proof files attached.</summary>
    public int ProofCount { get; init; }

    /// <summary>The payment link, if any.</summary>
    public string? PayLink { get; init; }

    /// <summary>The attached proofs, with readings.</summary>
    public IReadOnlyList<UpiProofDto> Proofs { get; init; } = Array.Empty<UpiProofDto>();

    /// <summary>The check trail.</summary>
    public IReadOnlyList<UpiCheck> Checks { get; init; } = Array.Empty<UpiCheck>();
}
