namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>POS অ্যাপ-এ দেখানোর জন্য একটা কেনা-বেচা/আদায়/খরচ — কোম্পানির নাম+ঠিকানা (প্রিন্ট হেডার) আর বিক্রেতা-ক্রেতা/গুদাম লেবেল (কুপন-এর মতোই) সহ।</summary>
public sealed record PosShiftEntryDto
{
    public int Id { get; init; }
    /// <summary>
    /// EntryType, Kind and Mode are plain strings that default to empty, and this record does not
    /// limit them to the listed values.
    /// </summary>
    public string EntryType { get; init; } = "";   // Sales | Purchase | Collection | Payment | Other
    public string Kind { get; init; } = "";        // S2 পার্টি ↔ ব্যবসা/কোম্পানি | S1 কোম্পানি/গুদাম ↔ কোম্পানি/গুদাম | Direct ব্যবসায়িক লেনদেন নয়
    public string Mode { get; init; } = "";        // Cash | Bank | Mobile | Adjust
    public decimal Amount { get; init; }
    public string? Description { get; init; }
    public DateTime CreatedOn { get; init; }
    public string? CustomerName { get; init; }     // আদায়/পরিশোধ-এ পার্টির নাম (ডিফল্ট — daily receipt-এর অনুকরণ)
    public string? CustomerPhone { get; init; }    // ঐ পার্টির ফোন নম্বর
    public decimal? BalanceAfter { get; init; }    // এই লেনদেনের পরে বকেয়ার মোট (Pas_Ledger bal) — null হলে দেখানো হয় না
    public string? CompanyName { get; init; }      // কোম্পানির নাম (ddr_com_brif.c_name) — প্রিন্ট হেডার, null ধরে নিন ফাঁকা
    public string? CompanyPhone { get; init; }    // কোম্পানির ফোন (ddr_com_brif.c_prfx+c_mob) — null হলে ফোন লাইন দেখানোই হবে না
    public string? CounterCode { get; init; }      // কাউন্টারকোড (ddr_comp_setting) — null/খালি হলে আর দেখানো হয় না
}
