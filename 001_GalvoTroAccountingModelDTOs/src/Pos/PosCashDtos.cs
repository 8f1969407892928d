namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>POS-এর ক্যাশ: তাড়াতাড়ি আয়/খরচ করার জন্য — বিদ্যমান খাতসমূহ আর ব্যাংক আছে কি না।</summary>
public sealed record PosCashOptions
{
    /// <summary>
    /// Both lists default to empty rather than null, so options with no heads can be enumerated
    /// without a null check.
    /// </summary>
    public IReadOnlyList<PosLookupItem> ExpenseHeads { get; init; } = [];
    public IReadOnlyList<PosLookupItem> IncomeHeads { get; init; } = [];
    public bool HasBank { get; init; }
}

/// <summary>একটা আয়/খরচ — সরাসরি বা Account Head-এর মাধ্যমে। Direction 'Out' = খরচ, 'In' = আয়।</summary>
public sealed record PosCashRequest
{
    public string ClientRequestId { get; init; } = "";
    /// <summary>
    /// A request that leaves out Direction and Kind is taken as a direct expense.
    /// </summary>
    public string Direction { get; init; } = "Out";      // Out = খরচ, In = আয়
    public string Kind { get; init; } = "Expense";       // Expense = সরাসরি, Head = Account Head-এর মাধ্যমে
    public int? HeadId { get; init; }                    // Kind='Head' হলে যে Account Head
    public decimal Amount { get; init; }
    public string? Note { get; init; }
}
