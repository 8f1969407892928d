/*
 * Carries one growth opportunity as an immutable record of init-only values compared by value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence
{
    // Shared growth intelligence model.
    public sealed record GrowthOpportunityRow
    {
        public string Type { get; init; }

        public string Impact { get; init; }

        public string Subject { get; init; }

        public string Evidence { get; init; }

        public decimal Potential { get; init; }

        public string Action { get; init; }

        /// <summary>
        /// Plain string; the record neither validates nor builds this link.
        /// </summary>
        public string Href { get; init; }
    }
}
