/*
 * Describes one backup copy: its path, time taken, size and portability.
 */
namespace GalvoTro.Accounting.MiniBilling.Core;

public sealed record BackupFile(string Path, DateTime Taken, long Bytes, bool Portable);
