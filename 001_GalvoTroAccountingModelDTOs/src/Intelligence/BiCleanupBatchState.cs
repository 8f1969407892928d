namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>One cleanup batch state.</summary>
public sealed record BiCleanupBatchState(long BatchId, long RowsLeft, long ImportRows, long FileBytes);
