/*
 * Shows toasts and a single confirm dialog that ToastService and DialogService raise as events. It
 * subscribes in OnInitialized and unsubscribes in Dispose. Each toast is added and rendered, then
 * removed after a delay or when tapped. A dialog request is answered through its Result when the
 * user clicks a button or the scrim. The handlers go through InvokeAsync so that state changes run
 * on the component's dispatcher whatever thread raises the events.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared
{
    public class ToastHost : ComponentBase, IDisposable
    {
        [Inject] private ToastService Toasts { get; set; } = default!;
        [Inject] private DialogService Dialogs { get; set; } = default!;

        private readonly List<ToastMessage> _toasts = new();
        /// <summary>
        /// Only one dialog is shown; a later request replaces this field.
        /// </summary>
        private DialogRequest? _dialog;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "toasts");
            foreach (var t in _toasts)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "toast " + Css(t.Kind));
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(t)));
                // Keying by Id keeps the other toasts' DOM elements stable when one is removed.
                builder.SetKey(t.Id);
                builder.OpenComponent<Icon>(5);
                builder.AddComponentParameter(6, "Name", IconFor(t.Kind));
                builder.CloseComponent();
                builder.AddMarkupContent(7, "\n            ");
                builder.OpenElement(8, "span");
                builder.AddContent(9, t.Text);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            if (_dialog != null)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "scrim");
                builder.AddAttribute(12, "style", "align-items:center");
                // Clicking the scrim counts as cancel and sets the Result to false.
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(false)));
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "dialog");
                // Stops clicks inside the dialog from reaching the scrim, which would cancel it.
                builder.AddEventStopPropagationAttribute(16, "onclick", true);
                builder.OpenElement(17, "h3");
                builder.AddContent(18, _dialog.Title);
                builder.CloseElement();
                builder.AddMarkupContent(19, "\n            ");
                builder.OpenElement(20, "p");
                builder.AddContent(21, _dialog.Message);
                builder.CloseElement();
                builder.AddMarkupContent(22, "\n            ");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "btn-row mt");
                builder.OpenElement(25, "button");
                builder.AddAttribute(26, "class", "btn");
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(false)));
                builder.AddContent(28, _dialog.CancelText);
                builder.CloseElement();
                builder.AddMarkupContent(29, "\n                ");
                builder.OpenElement(30, "button");
                builder.AddAttribute(31, "class", "btn " + (_dialog.Danger ? "btn-danger" : "btn-primary"));
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(true)));
                builder.AddContent(33, _dialog.ConfirmText);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        protected override void OnInitialized()
        {
            Toasts.Shown += OnToast;
            Dialogs.Requested += OnDialog;
        }

        private void OnToast(ToastMessage t)
        {
            _ = InvokeAsync(async () =>
            {
                _toasts.Add(t);
                StateHasChanged();
                // Errors stay for 4.5 s and every other kind for 2.6 s.
                await Task.Delay(t.Kind == ToastKind.Error ? 4500 : 2600);
                // If the user already tapped the toast away, this removal does nothing.
                Remove(t);
            });
        }

        private void OnDialog(DialogRequest r)
        {
            _ = InvokeAsync(() => { _dialog = r; StateHasChanged(); });
        }

        private void Remove(ToastMessage t)
        {
            // Re-renders only when the toast was still in the list.
            if (_toasts.Remove(t)) _ = InvokeAsync(StateHasChanged);
        }

        private void Close(bool result)
        {
            // Completes the request's Result with the user's choice. TrySetResult does not throw
            // if the Result was already completed.
            _dialog?.Result.TrySetResult(result);
            _dialog = null;
        }

        /// <summary>
        /// An unknown kind gets no extra class and, in IconFor, the "info" icon.
        /// </summary>
        private static string Css(ToastKind k) => k switch
        {
            ToastKind.Ok => "ok",
            ToastKind.Error => "err",
            ToastKind.Warn => "warn",
            _ => ""
        };

        private static string IconFor(ToastKind k) => k switch
        {
            ToastKind.Ok => "check-circle",
            ToastKind.Error => "alert",
            ToastKind.Warn => "alert",
            _ => "info"
        };

        public void Dispose()
        {
            Toasts.Shown -= OnToast;
            Dialogs.Requested -= OnDialog;
        }
    }
}
