/*
 * Carries one fund flow line as an immutable record compared by value, whose Id may be null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence
{
    // Shared fund flow model.
    public sealed record FundFlowRow
    {
        public int? Id { get; init; }

        public string Name { get; init; }

        public string Type { get; init; }

        public decimal Opening { get; init; }

        public decimal Inflow { get; init; }

        public decimal Outflow { get; init; }

        public decimal Net { get; init; }

        /// <summary>
        /// Stored as given and not derived from Opening, Inflow and Outflow, so each is set
        /// independently.
        /// </summary>
        public decimal Closing { get; init; }

        public int Transfers { get; init; }

        public decimal TransferredOut { get; init; }

        public decimal TransferredIn { get; init; }
    }
}
