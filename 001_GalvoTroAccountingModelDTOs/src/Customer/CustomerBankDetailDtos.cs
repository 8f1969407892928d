/*
 * Records for a customer's bank accounts: a list row, a full response, and create and update
 * bodies. The list row allows a null AccountNumber, while the response and both bodies declare it
 * non-nullable.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerBankDetailListItem
{
    public int Id { get; init; }
    public string BankName { get; init; } = null!;
    public string? AccountNumber { get; init; }
    public string? Ifsccode { get; init; }
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The list row carries RowVersion, defaulting to an empty array.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CustomerBankDetailResponse
{
    public int Id { get; init; }
    public int CustomerId { get; init; }
    /// <summary>
    /// default! on a string is null, so these behave like the null! initializers elsewhere:
    /// non-nullable in type, null until set.
    /// </summary>
    public string BankName { get; init; } = default!;
    public string AccountNumber { get; init; } = default!;
    public string AccountHolderName { get; init; } = default!;
    public string? Ifsccode { get; init; }
    public string? BranchName { get; init; }
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// default! leaves RowVersion null until assigned.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}

public sealed record CreateCustomerBankDetailRequest
{
    public string BankName { get; init; } = default!;
    public string AccountNumber { get; init; } = default!;
    public string AccountHolderName { get; init; } = default!;
    public string? Ifsccode { get; init; }
    public string? BranchName { get; init; }
    /// <summary>
    /// A new bank detail is active and not the default unless the body says otherwise.
    /// </summary>
    public bool IsDefault { get; init; } = false;
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateCustomerBankDetailRequest
{
    public string BankName { get; init; } = default!;
    public string AccountNumber { get; init; } = default!;
    public string AccountHolderName { get; init; } = default!;
    public string? Ifsccode { get; init; }
    public string? BranchName { get; init; }
    /// <summary>
    /// IsDefault defaults to false on update too, but IsActive has no initializer, so an update
    /// that omits it sends false.
    /// </summary>
    public bool IsDefault { get; init; } = false;
    public bool IsActive { get; init; }
    /// <summary>
    /// Non-nullable in type but null until the body supplies it.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
