namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Read-only detail for one data rule.
/// </summary>
public sealed record BiDataRuleItem(
    int RuleId,
    string Format,
    string RuleType,
    string FieldName,
    string? SourceValue,
    string? TargetValue,
    int HitCount,
    bool Shared
);
