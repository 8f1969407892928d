/*
 * Immutable records carry HSN/SAC master data as a full response with audit fields and a row
 * version, a create request, an update request and a slimmer list item. The update shape has no
 * code or type, so it cannot change them, and it must send a row version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace GalvoTro.Accounting.Model.DTOs.Tax
{
    #region HSN/SAC Master

    public sealed record HsnSacMasterResponse
    {
        public int Id { get; init; }
        /// <summary>
        /// The null! default only silences nullable warnings, so these strings stay null at runtime
        /// until something sets them.
        /// </summary>
        public string HsnSacCode { get; init; } = null!;
        public string Description { get; init; } = null!;
        public string HsnSacType { get; init; } = null!;
        public string ChapterNo { get; init; } = null!;
        public decimal? DefaultTaxRate { get; init; }
        public bool IsActive { get; init; }
        public DateTime CreatedOn { get; init; }
        public string CreatedBy { get; init; } = null!;
        public DateTime? ModifiedOn { get; init; }
        public string ModifiedBy { get; init; } = null!;
        /// <summary>
        /// An empty array is the default, so a response built without a version never holds null
        /// here.
        /// </summary>
        public byte[] RowVersion { get; init; } = Array.Empty<byte>();
    }

    public sealed record CreateHsnSacMasterRequest
    {
        /// <summary>
        /// With required, an object initializer that leaves out this or HsnSacType does not
        /// compile.
        /// </summary>
        public required string HsnSacCode { get; init; }
        public string? Description { get; init; }
        public required string HsnSacType { get; init; }
        public string? ChapterNo { get; init; }
        public decimal? DefaultTaxRate { get; init; }
    }

    public sealed record UpdateHsnSacMasterRequest
    {
        public string? Description { get; init; }
        public string? ChapterNo { get; init; }
        public decimal? DefaultTaxRate { get; init; }
        /// <summary>
        /// Required, so every update must supply a row version, typically the one read from the
        /// response.
        /// </summary>
        public required byte[] RowVersion { get; init; }
    }

    public sealed record HsnSacListItem
    {
        public int Id { get; init; }
        public string HsnSacCode { get; init; } = null!;
        public string Description { get; init; } = null!;
        public string HsnSacType { get; init; } = null!;
        public decimal? DefaultTaxRate { get; init; }
        public bool IsActive { get; init; }
    }

    #endregion
}
