using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>Payload for saving one fiscal year's full budget grid in one round trip.</summary>
public sealed record SaveBudgetRequest
{
    /// <summary>
    /// Bounds are inclusive, so 2000 and 2100 both pass. An omitted year stays 0 and fails
    /// validation.
    /// </summary>
    [Range(2000, 2100)]
    public int FiscalYear { get; init; }

    /// <summary>
    /// Defaults to an empty list, so a body without Entries binds to an empty grid rather than
    /// null.
    /// </summary>
    public List<BudgetEntryInput> Entries { get; init; } = new();
}

/// <summary>Queues a client-side report rendering job (CSV/Excel/SVG/PDF).</summary>
public sealed record ReportExportCreate(string Title, string Filters, string PageUrl, string Format,
    string FileName, string RequestKey);

public sealed record ReportExportCreated(Guid Id, bool AlreadyRunning);

public sealed record ReportExportFailure(string Error);

/// <summary>One client export job, as listed on Export Center.</summary>
public sealed class ReportExportItem
{
    public Guid Id { get; set; }
    public int CompanyId { get; set; }
    public string CompanyName { get; set; }
    public string Title { get; set; } = "";
    public string Filters { get; set; }
    public string PageUrl { get; set; }
    public string Format { get; set; } = "";
    public string FileName { get; set; } = "";
    public string Status { get; set; } = "";
    public string? Error { get; set; }
    public int? RowsTotal { get; set; }
    /// <summary>
    /// An int holds at most 2,147,483,647, so sizes above about 2 GiB cannot be stored here.
    /// </summary>
    public int? SizeBytes { get; set; }
    public DateTime CreatedOnUtc { get; set; }
    public DateTime ExpiresOnUtc { get; set; }
}

/// <summary>Snapshot of one upload job's progress, served as JSON on every poll.</summary>
public sealed record UploadProgressInfo(string Stage, int Done, int Total, int Ok, int Fixed, int Warnings, int Errors,
    int Skipped, bool Finished, string? Failure, int Seconds, List<string> Stages, List<UploadFeedItem> Feed);

/// <summary>One recent feed entry of an upload run: a committed sale, an issue raised, or a per-step result.</summary>
public sealed record UploadFeedItem(long Sequence, string Status, int? RowNo, string Text);
