/*
 * Defines three init-only records describing an accounting period within a financial year: a
 * response shape that adds Id and the year's name, and create and update request shapes that carry
 * the same editable fields. The update request and the response also hold RowVersion bytes, which
 * the create request has no slot for.
 */
using System;
namespace GalvoTro.Accounting.Model.DTOs.Finance;

public sealed record AccountingPeriodResponse
{
    public int      Id { get; init; }
    public int      FinancialYearId { get; init; }
    /// <summary>
    /// null! only silences nullable warnings; the property stays null unless an object initializer
    /// sets it.
    /// </summary>
    public string   FinancialYearName { get; init; } = null!;
    public int      PeriodNo { get; init; }
    public string   PeriodName { get; init; } = null!;
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    public bool     IsClosed { get; init; }
    public bool     IsLocked { get; init; }
    public DateTime? ClosedOn { get; init; }
    public string?   ClosedBy { get; init; }
    public bool      IsActive { get; init; }
    public byte[]    RowVersion { get; init; } = null!;
}

public sealed record CreateAccountingPeriodRequest
{
    public int       FinancialYearId { get; init; }
    public int       PeriodNo { get; init; }
    public string    PeriodName { get; init; } = null!;
    public DateOnly  StartDate { get; init; }
    public DateOnly  EndDate { get; init; }
    public bool      IsClosed { get; init; }
    public bool      IsLocked { get; init; }
    public DateTime? ClosedOn { get; init; }
    public string?   ClosedBy { get; init; }
    /// <summary>
    /// New periods default to active when the caller omits the flag, unlike the update request,
    /// where an omitted flag is false.
    /// </summary>
    public bool      IsActive { get; init; } = true;
}

public sealed record UpdateAccountingPeriodRequest
{
    public int       FinancialYearId { get; init; }
    public int       PeriodNo { get; init; }
    public string    PeriodName { get; init; } = null!;
    public DateOnly  StartDate { get; init; }
    public DateOnly  EndDate { get; init; }
    public bool      IsClosed { get; init; }
    public bool      IsLocked { get; init; }
    public DateTime? ClosedOn { get; init; }
    public string?   ClosedBy { get; init; }
    public bool      IsActive { get; init; }
    public byte[]    RowVersion { get; init; } = null!;
}
