namespace GalvoTro.Accounting.MiniBilling.Core;

using System.Collections.Generic;

/// <summary>
/// The few things the engine needs from the device that belong to the platform.
/// </summary>
public interface IPlatformProbe
{
    /// <summary>Installed printer queues.</summary>
    IReadOnlyList<string> Printers();

    /// <summary>Where bills are kept.</summary>
    string DefaultPdfFolder { get; }
}
