namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>Empty-batch cleanup preview.</summary>
public sealed record BiEmptyUploadsPreview(int Batches, long ImportRows, long FileBytes, string BlockedReason);
