/*
 * Holds a payment document's data as an immutable sealed record. Every property is init-only, so
 * values are set in an object initializer, and later changes are made by copying with a
 * with-expression. Most ids sit next to a matching name or label field, and several separate
 * string fields hold distinct status values.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record PaymentResponse
{
    public int            Id                       { get; init; }
    public int            CompanyId                { get; init; }
    public int?           BranchId                 { get; init; }
    public string?        BranchName               { get; init; }
    public int?           FinancialYearId          { get; init; }
    public string?        DocumentNo               { get; init; }
    /// <summary>
    /// DateOnly is not nullable, so if an initializer leaves this unset it becomes
    /// DateOnly.MinValue (0001-01-01), not null.
    /// </summary>
    public DateOnly       DocumentDate             { get; init; }
    /// <summary>
    /// The null! initializer only silences nullable warnings. If an initializer skips this
    /// property, it is still null at run time, and the same holds for the other null! strings
    /// below.
    /// </summary>
    public string         PaymentType              { get; init; } = null!;
    public string         PaymentDirection         { get; init; } = null!;
    public string         PartyType                { get; init; } = null!;
    public int?           CustomerId               { get; init; }
    public string?        CustomerName             { get; init; }
    public int?           VendorId                 { get; init; }
    public string?        VendorName               { get; init; }
    public int?           PaymentModeId            { get; init; }
    public string?        PaymentModeName          { get; init; }
    public int?           BankAccountId            { get; init; }
    public string?        BankAccountName          { get; init; }
    public int?           CashAccountId            { get; init; }
    public string?        CashAccountName          { get; init; }
    public int?           CurrencyId               { get; init; }
    public string?        CurrencyName             { get; init; }
    /// <summary>
    /// Decimals that are not set default to 0. Nothing here checks that the rate is positive or
    /// that the amounts agree with each other.
    /// </summary>
    public decimal        ExchangeRate             { get; init; }
    public decimal        Amount                   { get; init; }
    public decimal        AllocatedAmount          { get; init; }
    public decimal        UnallocatedAmount        { get; init; }
    public string?        ReferenceNo              { get; init; }
    public string?        ChequeNo                 { get; init; }
    /// <summary>
    /// Unlike DocumentDate, this field stays null when no cheque date is given.
    /// </summary>
    public DateOnly?      ChequeDate               { get; init; }
    public string?        ChequeStatus             { get; init; }
    public DateOnly?      ChequeClearedOn          { get; init; }
    public string?        ChequeBounceReason       { get; init; }
    public int?           VendorBankDetailId       { get; init; }
    public string?        VendorBankDetailLabel    { get; init; }
    public int?           CustomerBankDetailId     { get; init; }
    public string?        CustomerBankDetailLabel  { get; init; }
    public string?        TransactionId            { get; init; }
    public string?        Notes                    { get; init; }
    public string         DocumentStatus           { get; init; } = null!;
    public string         WorkflowStatus           { get; init; } = null!;
    public string         ApprovalStatus           { get; init; } = null!;
    public string         PostingStatus            { get; init; } = null!;
    public string         SettlementStatus         { get; init; } = null!;
    public bool           IsAdvance                { get; init; }
    public bool           IsOnAccount              { get; init; }
    public bool           IsActive                 { get; init; }
    public string?        Remarks                  { get; init; }
    public string         SourceSystem             { get; init; } = null!;
    public string?        ExternalRefNo            { get; init; }
    /// <summary>
    /// Record equality compares this array by reference. Two responses whose bytes match but sit in
    /// separate arrays compare as unequal.
    /// </summary>
    public byte[]?        RowVersion               { get; init; }
}
