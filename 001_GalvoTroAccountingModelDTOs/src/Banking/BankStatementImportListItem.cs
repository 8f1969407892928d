namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Represents a bank statement import list item.
/// </summary>
public sealed record BankStatementImportListItem
{
    /// <summary>
    /// Gets or initializes the import identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets or initializes the bank account identifier.
    /// </summary>
    public int? BankAccountId { get; init; }

    /// <summary>
    /// Gets or initializes the bank account name.
    /// </summary>
    public string? BankAccountName { get; init; }

    /// <summary>
    /// Gets or initializes the detected bank name.
    /// </summary>
    public string? DetectedBankName { get; init; }

    /// <summary>
    /// Gets or initializes the detected account number.
    /// </summary>
    public string? DetectedAccountNumber { get; init; }

    /// <summary>
    /// Gets or initializes the detected IFSC code.
    /// </summary>
    public string? DetectedIfscCode { get; init; }

    /// <summary>
    /// Gets or initializes the detected account holder name.
    /// </summary>
    public string? DetectedAccountHolderName { get; init; }

    /// <summary>
    /// Gets or initializes the original file name.
    /// </summary>
    public string? FileName { get; init; }

    /// <summary>
    /// Gets or initializes the uploaded file content type.
    /// </summary>
    public string? ContentType { get; init; }

    /// <summary>
    /// Gets or initializes the uploaded file size in bytes.
    /// </summary>
    public long FileSize { get; init; }

    /// <summary>
    /// Gets or initializes a value indicating whether the uploaded PDF required a password to open.
    /// </summary>
    public bool PasswordRequired { get; init; }

    /// <summary>
    /// Gets or initializes the total line count.
    /// </summary>
    public int TotalLines { get; init; }

    /// <summary>
    /// Gets or initializes the matched line count.
    /// </summary>
    public int MatchedLines { get; init; }

    /// <summary>
    /// Gets or initializes the import status.
    /// </summary>
    public string? Status { get; init; }

    /// <summary>
    /// Gets or initializes the created date-time.
    /// </summary>
    public DateTime CreatedOn { get; init; }
}
