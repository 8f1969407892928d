using System;

namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>
/// Payload for paying a Credit/Due expense entry.
/// <see cref="CashBankAccountId"/> is the account the payment comes from and
/// <see cref="Date"/> is the settlement date.
/// </summary>
public sealed record SettleEntryRequest
{
    /// <summary>
    /// Not nullable: a settlement always names the paying account, unlike the entry itself.
    /// </summary>
    public int CashBankAccountId { get; init; }
    public DateOnly Date { get; init; }
}
