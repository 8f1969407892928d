namespace GalvoTro.Accounting.Model.Common.Constants;

/// <summary>Field lengths shared by the request DTOs.</summary>
public static class ValidationConstants
{
    public const int CodeMaxLength = 50;
    public const int NameMaxLength = 200;
    public const int DateRangeTypeMaxLength = 20;
    public const int ReferenceMaxLength = 500;
    public const int StatusMaxLength = 20;
}
