namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// One field of an entity form.
///
/// A FieldDef owns both how the control looks and how its value travels: it reads the
/// value out of the wire JSON for editing, and writes the control value back in the
/// exact shape the server's request body expects. That keeps each module down to a list
/// of fields instead of a parallel model class and a mapping in both directions.
/// </summary>
/// <param name="Name">JSON property name carried in the request body.</param>
/// <param name="Label">Text shown above the control and on detail rows.</param>
/// <param name="Type">Which control and conversion to use.</param>
/// <param name="Required">Show as mandatory and validate before save.</param>
/// <param name="Options">Choice list for <see cref="FieldType.Choice"/>.</param>
/// <param name="Lookup">Source list for <see cref="FieldType.Picker"/>.</param>
/// <param name="Section">Group heading; fields with the same section render together.</param>
/// <param name="Hint">Helper text under or beside the control.</param>
/// <param name="LockOnEdit">Read only once saved, for example a code the server generated.</param>
/// <param name="Default">New record value when the server gives none.</param>
/// <param name="DisplayProp">Detail-screen property when it differs from <see cref="Name"/>.</param>
/// <param name="Placeholder">Input hint text.</param>
public sealed record FieldDef(
    string Name,
    string Label,
    FieldType Type = FieldType.Text,
    bool Required = false,
    string[]? Options = null,
    LookupKind? Lookup = null,
    string? Section = null,
    string? Hint = null,
    bool LockOnEdit = false,
    object? Default = null,
    string? DisplayProp = null,
    string? Placeholder = null)
{
    /// <summary>
    /// The same field under the parameter names the other registry parts write: group or section
    /// for <see cref="Section"/>, isCode or lockOnEdit for <see cref="LockOnEdit"/>, value for
    /// <see cref="Default"/>, pick or display for <see cref="DisplayProp"/>. Positional calls
    /// keep the primary constructor.
    /// </summary>
    [System.Runtime.CompilerServices.OverloadResolutionPriority(-1)]
    public FieldDef(string name, string label, FieldType type = FieldType.Text, bool required = false,
        string[]? options = null, LookupKind? lookup = null, string? group = null, string? section = null,
        string? hint = null, bool isCode = false, bool lockOnEdit = false, object? value = null,
        string? pick = null, string? display = null, string? placeholder = null)
        : this(name, label, type, required, options, lookup, section ?? group, hint, isCode || lockOnEdit, value, display ?? pick, placeholder)
    {
    }
}
