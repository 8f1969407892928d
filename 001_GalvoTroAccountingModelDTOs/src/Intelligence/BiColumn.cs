namespace GalvoTro.Accounting.Model.DTOs.Intelligence {
    /// <summary>
    /// One column the Power-BI dataflow should create.
    /// </summary>
    /// <param name="Name">The column name exactly as the report references it.</param>
    /// <param name="Kind">String columns need a MaxLength; the others are fixed-width.</param>
    /// <param name="MaxLength">Declared length of a string column; 0 for every other kind.</param>
    /// <param name="Need">Whole | Trends | Mix | Analytics.</param>
    /// <param name="Group">The report group this column belongs to, when it is report-specific.</param>
    /// <param name="Meaning">What the column is, in a few words.</param>
    /// <param name="Example">An example value; empty when it hasn't been checked yet.</param>
    /// <param name="Headers">
    /// The header of the matching table inside (rows) and (product country), when this report
    /// column is one of those aggregates rather than a raw value. Empty for an ordinary column.
    /// </param>
    public sealed record BiColumn(
        string Name,
        BiKind Kind,
        int MaxLength,
        string Need,
        string Group,
        string Meaning,
        string Example,
        string[] Headers);
}
