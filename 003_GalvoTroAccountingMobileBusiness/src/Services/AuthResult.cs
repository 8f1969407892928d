/*
 * Holds an outcome as a success flag plus an optional message, which defaults to null.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed record AuthResult(bool Success, string? Message = null);
