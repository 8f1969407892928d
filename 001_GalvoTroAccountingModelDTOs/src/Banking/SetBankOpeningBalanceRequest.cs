/*
 * Request record carrying an opening-balance amount and its as-on date.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record SetBankOpeningBalanceRequest
{
    public decimal Amount { get; init; }

    public DateOnly AsOnDate { get; init; }
}
