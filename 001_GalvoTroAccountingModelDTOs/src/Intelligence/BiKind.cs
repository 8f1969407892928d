namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>The data type of a BI column; only Text carries a MaxLength.</summary>
public enum BiKind { Text, Number, Integer, Date, Flag }
