/*
 * Immutable record that returns one payment mode, with init-only properties that are set once when
 * it is built.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record PaymentModeResponse
{
    public int Id { get; init; }
    public string ModeCode { get; init; }
    public string ModeName { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}
