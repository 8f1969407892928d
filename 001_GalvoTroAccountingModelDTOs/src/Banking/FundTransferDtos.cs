/*
 * Records for moving money between two accounts: the response names both accounts beside their
 * ids, while the create and update bodies take only the ids. Status is optional on input but a
 * non-null string on output.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record FundTransferResponse
{
    public int Id { get; init; }
    public DateOnly TransferDate { get; init; }
    public int FromAccountId { get; init; }
    public string FromAccountName { get; init; } = string.Empty;
    public int ToAccountId { get; init; }
    public string ToAccountName { get; init; } = string.Empty;
    public decimal Amount { get; init; }
    public string? ReferenceNo { get; init; }
    public string? Remarks { get; init; }
    public string Status { get; init; } = string.Empty;
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateFundTransferRequest
{
    public DateOnly TransferDate { get; init; }
    public int FromAccountId { get; init; }
    public int ToAccountId { get; init; }
    public decimal Amount { get; init; }
    public string? ReferenceNo { get; init; }
    public string? Remarks { get; init; }
    public string? Status { get; init; }
    /// <summary>
    /// Defaults to true on create; the update body has no such default, so an update that omits
    /// IsActive sends false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateFundTransferRequest
{
    public DateOnly TransferDate { get; init; }
    public int FromAccountId { get; init; }
    public int ToAccountId { get; init; }
    public decimal Amount { get; init; }
    public string? ReferenceNo { get; init; }
    public string? Remarks { get; init; }
    public string? Status { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The RowVersion from FundTransferResponse, sent back with an update; nullable, so the body
    /// may omit it.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
