/*
 * Request records for creating and updating a tax rule condition; both carry the same condition
 * fields, and only the update form also requires the row version bytes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record CreateTaxRuleConditionRequest
{
    public required string ConditionField { get; init; }
    public required string ConditionOperator { get; init; }
    public required string ConditionValue { get; init; }
    /// <summary>
    /// Not required and has no initializer, so it is null when the caller omits it.
    /// </summary>
    public string LogicalOperator { get; init; }
    public int SortOrder { get; init; }
}

public sealed record UpdateTaxRuleConditionRequest
{
    public required string ConditionField { get; init; }
    public required string ConditionOperator { get; init; }
    public required string ConditionValue { get; init; }
    public string LogicalOperator { get; init; }
    public int SortOrder { get; init; }
    public required byte[] RowVersion { get; init; }
}
