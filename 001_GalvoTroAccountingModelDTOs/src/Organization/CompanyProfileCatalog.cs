namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// A selectable option for the Company profile step. <c>Code</c> is the stable value stored in the
/// tenant database; <c>Name</c> is the display label; <c>Description</c> and <c>IconKey</c> are
/// optional presentation hints for the UI.
/// </summary>
public sealed record ProfileOption(string Code, string Name, string? Description = null, string? IconKey = null);

/// <summary>
/// The fixed catalogues behind the Company profile step: how the business is legally structured and
/// how it is classified under the MSME / Udyam framework. Industries are not fixed here — they come
/// from the dynamically created NIC master and are served through the industry lookup.
/// </summary>
public static class CompanyProfileCatalog
{
    /// <summary>Legal / entity structure — drives the statutory filings and registrations required.</summary>
    public static readonly IReadOnlyList<ProfileOption> EntityTypes =
    [
        new("Proprietorship", "Proprietorship",
            "Single owner, business is not a separate legal entity"),
        new("Partnership", "Partnership Firm",
            "Two or more partners under a partnership deed"),
        new("LLP", "LLP",
            "Limited Liability Partnership"),
        new("PrivateLimited", "Private Limited Company",
            "Company registered under the Companies Act (Pvt Ltd)"),
        new("PublicLimited", "Public Limited Company",
            "Public company registered under the Companies Act"),
        new("OPC", "One Person Company",
            "Company with a single member"),
        new("TrustSociety", "Trust / Society / NGO",
            "Trusts, societies and non-profit organisations"),
    ];

    /// <summary>MSME / Udyam classification. <c>NotApplicable</c> is the valid non-MSME choice.</summary>
    public static readonly IReadOnlyList<ProfileOption> MsmeCategories =
    [
        new("Micro", "Micro Enterprise", "Registered on Udyam as Micro"),
        new("Small", "Small Enterprise", "Registered on Udyam as Small"),
        new("Medium", "Medium Enterprise", "Registered on Udyam as Medium"),
        new("NotApplicable", "Not an MSME / not registered"),
    ];

    /// <summary>How the company wants to set up its ERP data — maps to onboarding sessions.</summary>
    public static readonly IReadOnlyList<string> SetupMethods = ["Template", "Import", "Api", "Ai"];

    /// <summary>
    /// Exact, case-sensitive match on Code, not Name. Null or unknown input returns false, so "LLP"
    /// passes but "llp" or "Private Limited Company" does not.
    /// </summary>
    public static bool IsEntityType(string? code) =>
        code is not null && EntityTypes.Any(x => x.Code == code);

    /// <summary>
    /// Same exact-code rule as IsEntityType. "NotApplicable" is one of the codes, so true means a
    /// valid choice was made, not that the company is an MSME.
    /// </summary>
    public static bool IsMsmeCategory(string? code) =>
        code is not null && MsmeCategories.Any(x => x.Code == code);
}

/// <summary>
/// Everything the Company profile step renders in a single call: the structure / MSME catalogues and
/// the industry master.
/// </summary>
public sealed record CompanyProfileLookups
{
    /// <summary>
    /// Each list defaults to empty rather than null when not set. The catalogue lists are not
    /// copied in automatically; the caller must assign them.
    /// </summary>
    public IReadOnlyList<ProfileOption> EntityTypes { get; init; } = Array.Empty<ProfileOption>();

    public IReadOnlyList<ProfileOption> Industries { get; init; } = Array.Empty<ProfileOption>();

    public IReadOnlyList<ProfileOption> MsmeCategories { get; init; } = Array.Empty<ProfileOption>();
}

/// <summary>The business-profile fields saved on the company during the Company profile setup step.</summary>
public sealed record CompanyProfileRequest
{
    /// <summary>
    /// Nothing here enforces a valid code. Callers can check this against IsEntityType and
    /// MsmeCategory against IsMsmeCategory.
    /// </summary>
    public string? EntityType { get; init; }

    public string? IndustryCode { get; init; }

    public string? MsmeCategory { get; init; }

    public string? UdyamNumber { get; init; }
}
