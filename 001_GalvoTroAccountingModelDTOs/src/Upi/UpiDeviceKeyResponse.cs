namespace GalvoTro.Accounting.Model.DTOs.Upi;

/// <summary>Returned once when the phone-side Ingest key is generated.</summary>
public sealed record UpiDeviceKeyResponse
{
    /// <summary>
    /// Per the summary this is returned once, so the phone must keep Secret when it arrives.
    /// </summary>
    public string DeviceKey { get; init; } = "";
    public string Secret { get; init; } = "";
    public string NotifyPath { get; init; } = "";
}
