/*
 * Defines two DataAnnotations attributes that test a numeric value and let null pass.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.Validation;

/// <summary>A number that must be greater than zero.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class PositiveDecimalAttribute : ValidationAttribute
{
    /// <summary>
    /// The {0} placeholder is filled with the member's display name when the message is formatted.
    /// </summary>
    public PositiveDecimalAttribute() : base("The field {0} must be greater than zero.") { }

    /// <summary>
    /// Zero and negatives fail, so 0 and -1 fail while 0.01 passes; a value Convert.ToDecimal
    /// cannot read throws rather than failing.
    /// </summary>
    public override bool IsValid(object? value) => value is null || Convert.ToDecimal(value) > 0;
}

/// <summary>A number within MinimumInclusive..MaximumInclusive; a null value passes.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class LengthRangeAttribute : ValidationAttribute
{
    /// <summary>
    /// Both bounds are inclusive and default to the full double range, so with neither set every
    /// number passes.
    /// </summary>
    public double MinimumInclusive { get; set; } = double.MinValue;
    public double MaximumInclusive { get; set; } = double.MaxValue;

    public LengthRangeAttribute() : base("The field {0} is out of range.") { }

    public override bool IsValid(object? value)
    {
        if (value is null) return true;
        var v = Convert.ToDouble(value);
        // For example, with MinimumInclusive 1 and MaximumInclusive 5, the value 5 passes and 5.5
        // fails.
        return v >= MinimumInclusive && v <= MaximumInclusive;
    }
}
