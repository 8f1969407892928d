namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>A party that owes money.</summary>
/// <param name="Balance">The amount owed.</param>
public sealed record DueParty(int PartyId, string Name, string Phone, decimal Balance, int Bills, DateOnly Oldest)
{
    /// <summary>How many days the oldest of the party's bills has been standing.</summary>
    public int AgeDays => DateOnly.FromDateTime(DateTime.Today).DayNumber - Oldest.DayNumber;
}

/// <summary>One money movement in a list.</summary>
public sealed record MoneyListItem(
    int Id, DateOnly Date, string Party, decimal Amount, string Mode, string Reference, bool Cancelled);
