/*
 * There are four toast kinds, and Info, at zero, is the default.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public enum ToastKind { Info, Ok, Error, Warn }
