namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>The situation behind the Manage Data "Your data" tile, gathered in one step so
/// the count on the tile and the counts on the page below it read the same moment and the
/// Refresh button has one thing to re-read.</summary>
public sealed record BiDataStatus
{
    /// <summary>When the data was last read out of the books, in UTC; null while it never has been.</summary>
    public DateTime? LastRefreshedUtc { get; init; }

    /// <summary>True when something has changed since the last refresh.</summary>
    public bool BooksChangedSince { get; init; }

    /// <summary>Rows read from the live books.</summary>
    public int LiveRows { get; init; }

    /// <summary>Rows file uploads have added to the analyses, at the time of the count.</summary>
    public int UploadedRows { get; init; }

    /// <summary>Rows typed in by hand.</summary>
    public int ManualRows { get; init; }

    /// <summary>The earliest date any analysed row carries; null while there are no rows.</summary>
    public DateOnly? FirstDate { get; init; }

    /// <summary>The latest date any analysed row carries; null while there are no rows.</summary>
    public DateOnly? LastDate { get; init; }

    /// <summary>Every kind of row the data holds; an empty list means there is nothing to show.</summary>
    public List<BiDataKind> Kinds { get; init; } = new();
}
