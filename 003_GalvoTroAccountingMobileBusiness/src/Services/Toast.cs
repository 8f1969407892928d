namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// A fresh Guid keeps two notices with identical text distinct.
/// </summary>
public sealed record ToastMessage(Guid Id, string Text, ToastKind Kind);

/// <summary>
/// Event bus for transient notifications, so pages and the toast host don't reference each other.
/// Raised on whatever thread called Show.
/// </summary>
public sealed class ToastService
{
    public event Action<ToastMessage>? Shown;

    /// <summary>
    /// Handlers run synchronously on the caller's thread. With no subscriber the notice is dropped.
    /// </summary>
    public void Show(string text, ToastKind kind = ToastKind.Info)
        => Shown?.Invoke(new ToastMessage(Guid.NewGuid(), text, kind));

    public void Success(string text) => Show(text, ToastKind.Ok);
    public void Error(string text) => Show(text, ToastKind.Error);
    public void Warn(string text) => Show(text, ToastKind.Warn);
}
