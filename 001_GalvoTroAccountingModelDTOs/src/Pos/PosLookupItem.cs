namespace GalvoTro.Accounting.Model.DTOs.Pos
{
    /// <summary>
    /// Minimal Id + display-name pair. Used by the counter master's dropdowns
    /// for warehouse / cash account / bank account, where the full DTO shape
    /// would be over-fetch.
    /// </summary>
    public sealed record PosLookupItem
    {
        public int Id { get; init; }
        /// <summary>
        /// The empty default keeps the dropdown label non-null when a payload omits Name.
        /// </summary>
        public string Name { get; init; } = "";
    }
}
