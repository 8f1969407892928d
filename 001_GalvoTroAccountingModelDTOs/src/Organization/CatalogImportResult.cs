/*
 * Immutable record of counts and a truncation flag from one catalog import; every property
 * defaults to zero or false unless set.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record CatalogImportResult
{
    public int Selected { get; init; }
    public int Created { get; init; }
    public int AlreadyImported { get; init; }
    public int DuplicateName { get; init; }
    public int CategoriesCreated { get; init; }
    public int WithoutUnit { get; init; }
    public int WithoutHsn { get; init; }
    public bool Truncated { get; init; }
}
