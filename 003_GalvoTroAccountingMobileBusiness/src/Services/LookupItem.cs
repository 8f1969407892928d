/*
 * Record pairing an Id and Name, with an optional Sub defaulting to null.
 */
using GalvoTro.Accounting.Trade.UI;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed record LookupItem(int Id, string Name, string? Sub = null);
