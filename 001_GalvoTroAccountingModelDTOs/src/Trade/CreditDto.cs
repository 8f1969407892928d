namespace GalvoTro.Accounting.Model.DTOs.Trade;
//  Payment discipline. Under the legacy Indian books this lives on paper and
// in the owner's head, which is why collections slip. Three pieces: a limit
// and an aging breakdown per party, interest on late money with a grace period,
// and a block at the point of billing — approved on the spot if the owner has
// it in hand, 24 hours if the salesman has to go away and come back with it.

/// <summary>A party's terms and how billing is allowed to react to them.</summary>
public class CreditPolicyDto
{
    public int? OverdueDays { get; set; }
    /// <summary>% a month.</summary>
    public decimal InterestRate { get; set; }
    /// <summary>Days of credit granted before interest begins.</summary>
    public int InterestGraceDays { get; set; }
    /// <summary>WhatsApp text to the party's billing phone. Empty = no reminders for this party.</summary>
    public string? ReminderTemplate { get; set; }
    /// <summary>Set by the Finance permission, so the settings screen knows whether to offer the override it controls.</summary>
    public bool CanManage { get; set; }
    /// <summary>Off | Warn | Block — what billing does when a new invoice would go over the limit.</summary>
    public string Mode { get; set; } = "Off";
}

/// <summary>What the settings screen shows beside the limit before it is saved.</summary>
public class CreditCheckDto
{
    public int CustomerId { get; set; }
    public string CustomerName { get; set; } = "";
    public decimal? Limit { get; set; }
    /// <summary>Every unpaid invoice, not just the overdue ones — the limit is exposure, the OverdueDays test is a separate rule.</summary>
    public decimal Outstanding { get; set; }
    /// <summary>
    /// Part of Outstanding, not added to it. An overdue bill is also an unpaid one.
    /// </summary>
    public decimal Overdue { get; set; }
    public int OldestOverdueDays { get; set; }
    public decimal Amount { get; set; }
    /// <summary>
    /// Only Blocked reads this, and only in Block mode, where it overrides any Reasons. Off and
    /// Warn never block either way.
    /// </summary>
    public bool Approved { get; set; }
    /// <summary>
    /// Blocked compares against the exact string "Block", so any other spelling or case never
    /// blocks.
    /// </summary>
    public string Mode { get; set; } = "Off";
    /// <summary>Why the amount being billed is not cleared to bill — empty when it is.</summary>
    public List<string> Reasons { get; set; } = new();
    /// <summary>In Block mode with reasons and no approval — the Add button stays off.</summary>
    public bool Blocked => Mode == "Block" && Reasons.Count > 0 && !Approved;
    public bool CanManage { get; set; }
}

/// <summary>
///  A paper slip equivalent: "ship this amount to this party until this time".
/// The valid-until makes a salesman's over-the-phone approval safe to hand over
/// a paper chit in the old world — it simply stops working after the day.
/// </summary>
public class CreditApprovalRequest
{
    public int CustomerId { get; set; }
    public decimal Amount { get; set; }
    public string Reason { get; set; } = "";
    /// <summary>
    /// Defaults to 24 when the request leaves it out, the one-day life of the paper slip above.
    /// </summary>
    public int ValidHours { get; set; } = 24;
}

public class CreditApprovalDto
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public string CustomerName { get; set; } = "";
    public decimal Amount { get; set; }
    public string Reason { get; set; } = "";
    public DateTime ValidUntil { get; set; }
    public DateTime? UsedOn { get; set; }
    public string? UsedFor { get; set; }
    public string? CreatedBy { get; set; }
}

// ── Ageing report: the owner's follow-up sheet ────────────────────────────────

/// <summary>One invoice line under a party, for expanding the row.</summary>
public class DueBillDto
{
    public int SalesInvoiceId { get; set; }
    public string DocumentNo { get; set; } = "";
    public DateOnly DocumentDate { get; set; }
    public DateOnly DueDate { get; set; }
    public decimal Balance { get; set; }
    public int OverdueDays { get; set; }
    public decimal Interest { get; set; }
}

/// <summary>
///  One parcel of the ageing list. Overdue = what is past DueDate; Outstanding
/// = what is merely unpaid. The list leads on Overdue because nobody chases
/// an invoice that is three days from due.
/// </summary>
public class DuePartyDto
{
    public int CustomerId { get; set; }
    public string Name { get; set; } = "";
    public string? Phone { get; set; }
    public decimal Outstanding { get; set; }
    public decimal Overdue { get; set; }
    /// <summary>
    /// An int, so a party with nothing overdue still carries a value, defaulting to 0.
    /// </summary>
    public int OldestOverdueDays { get; set; }
    public decimal Interest { get; set; }
    /// <summary>Drafted in the shop's human voice, ready for the editable box.</summary>
    public string Message { get; set; } = "";
    /// <summary>wa.me deep link — the same URL Share builds elsewhere, so no backend provider is involved.</summary>
    public string WhatsAppUrl { get; set; } = "";
    /// <summary>Null before the party has ever been reminded.</summary>
    public DateTime? LastReminderOn { get; set; }
    /// <summary>
    /// Starts as an empty list, so a party with no bill rows serializes as [] rather than null.
    /// </summary>
    public List<DueBillDto> Bills { get; set; } = new();
}

public class DueListDto
{
    /// <summary>The day overdue was measured against, so the screen can say so.</summary>
    public DateOnly AsOf { get; set; }
    public decimal Outstanding { get; set; }
    public decimal Overdue { get; set; }
    public List<DuePartyDto> Parties { get; set; } = new();
}

/// <summary>Marks a reminder as sent — opening WhatsApp does not prove anyone pressed Send.</summary>
public class ReminderSentRequest
{
    public int CustomerId { get; set; }
    public decimal Amount { get; set; }
    /// <summary>
    /// Defaults to WhatsApp, the channel the due list's WhatsAppUrl opens.
    /// </summary>
    public string Channel { get; set; } = "WhatsApp";
}

// ── Interest: a statement line, never a posted figure ─────────────────────────
//  Nothing here writes. The report computes on demand, shows its basis, and
// the call to post it stays a human's.

/// <summary>One paragraph of the interest statement.</summary>
public class InterestLineDto
{
    public string CustomerName { get; set; } = "";
    public int CustomerId { get; set; }
    public int SalesInvoiceId { get; set; }
    public string DocumentNo { get; set; } = "";
    public DateOnly DueDate { get; set; }
    public decimal Amount { get; set; }
    /// <summary>The day the calculation ran to — due date, or today for a bill that is only partly past due.</summary>
    public DateOnly UpTo { get; set; }
    public int Days { get; set; }
    public decimal Interest { get; set; }
    /// <summary>Overdue vs PartOverdue — the screen labels them differently ("past due" vs "before due").</summary>
    public string Kind { get; set; } = "";
}

public class InterestReportDto
{
    public DateOnly From { get; set; }
    public DateOnly To { get; set; }
    /// <summary>
    /// The rate and grace days used for the run, echoed back so the statement can show its basis.
    /// </summary>
    public decimal Rate { get; set; }
    public int GraceDays { get; set; }
    public decimal Total { get; set; }
    public List<InterestLineDto> Lines { get; set; } = new();
}
