using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>One sheet's sampled detection verdict.</summary>
public sealed record BiImportDetectSheet(string Name, int Rows, string Format, string DefaultType, int Confidence, string Reason);

/// <summary>Per-sheet detection verdict (sheet names are the file author's).</summary>
public sealed record BiImportDetection(List<BiImportDetectSheet> Sheets);
