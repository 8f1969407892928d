/*
 * Immutable records carry a template-apply request, its per-section results and wizard state, plus
 * template list and detail views; result totals roll up from the sections, and a detail reuses a
 * list item as its header.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvoTro.Accounting.Model.DTOs.Organization
{
    public sealed record ApplyTemplateRequest
    {
        /// <summary>
        /// Defaults to an empty array, so callers that omit it get an empty list instead of null.
        /// </summary>
        public IReadOnlyList<string> DeselectedKeys { get; init; } = Array.Empty<string>();
    }

    public sealed record ApplyTemplateSectionResult(string Key, string Title, int Created, int Skipped);

    public sealed record ApplyTemplateResult
    {
        public int ApplicationId { get; init; }
        public IReadOnlyList<TemplateRef> Templates { get; init; } = Array.Empty<TemplateRef>();
        public IReadOnlyList<ApplyTemplateSectionResult> Sections { get; init; } =
            Array.Empty<ApplyTemplateSectionResult>();
        /// <summary>
        /// Summed from Sections on every read: sections with Created 3 and 2 give 5, and no
        /// sections give 0.
        /// </summary>
        public int TotalCreated => Sections.Sum(s => s.Created);
        public int TotalSkipped => Sections.Sum(s => s.Skipped);
    }

    public sealed record ApplyTemplateResponse
    {
        public SetupWizardState State { get; init; } = new SetupWizardState();
        public ApplyTemplateResult Result { get; init; } = new ApplyTemplateResult();
    }

    public sealed record SetupTemplateListItem
    {
        public int Id { get; init; }
        public string TemplateCode { get; init; } = string.Empty;
        public string TemplateName { get; init; } = string.Empty;
        public string Layer { get; init; } = string.Empty;
        public string? EntityType { get; init; }
        public string? IndustryCode { get; init; }
        public string? MsmeCategory { get; init; }
        public int Version { get; init; }
        /// <summary>
        /// Items start as "Draft" unless another status is set.
        /// </summary>
        public string Status { get; init; } = "Draft";
        public DateTime? PublishedOn { get; init; }
        public DateTime? ModifiedOn { get; init; }
        public int ItemCount { get; init; }
        public int AppliedCount { get; init; }
    }

    public sealed record SetupTemplateDetail
    {
        public SetupTemplateListItem Header { get; init; } = new SetupTemplateListItem();
        public string? Description { get; init; }
        /// <summary>
        /// Defaults to an empty JSON object, not an empty string.
        /// </summary>
        public string PackageJson { get; init; } = "{}";
        public byte[] RowVersion { get; init; } = Array.Empty<byte>();
    }
}
