/*
 * Runs the actions of the subscription page at /subscription: signing in to activate this PC,
 * refreshing or releasing the licence, loading renewal prices, placing a renewal order, sending a
 * payment reference, and checking for or installing an app update. Each action is passed to Run.
 * Run sets _busy for the whole call, turns network failures, timeouts and other exceptions into
 * messages on Ui, and clears the typed password at the end. The fields hold the form inputs and
 * the last loaded RenewalInfo, which the render tree reads. Actions that change an order reload
 * _renewal so the page shows the new order state.
 */
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

[Route("/subscription")]
public partial class Subscription : ComponentBase
{
    [Inject] private LicenceService Licence { get; set; } = null!;
    [Inject] private ActivationClient Activation { get; set; } = null!;
    [Inject] private UpdateService Updates { get; set; } = null!;
    [Inject] private UiState Ui { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;

    private string _email = "";
    private string _password = "";
    private string _coupon = "";
    private string _reference = "";
    private RenewalInfo? _renewal;
    private bool _busy;
    private bool _confirm;

    /// <summary>
    /// HttpRequestException and TaskCanceledException are caught before the general Exception so
    /// they get their own messages; any other error shows its own Message text.
    /// </summary>
    private async Task Run(Func<Task> action)
    {
        _busy = true;
        try { await action(); }
        catch (HttpRequestException) { Ui.Error("The server could not be reached. Check the internet connection."); }
        catch (TaskCanceledException) { Ui.Error("The server took too long to answer."); }
        catch (Exception ex) { Ui.Error(ex.Message); }
        finally
        {
            _busy = false;
            // This runs in finally, after every action whether it succeeded or failed, so a
            // password never stays in the field after any button press.
            _password = "";
        }
    }

    private Task Refresh() => Run(async () =>
    {
        if (await Activation.RefreshAsync()) Ui.Show("Subscription refreshed.");
        else Ui.Error("Could not refresh now. The app keeps working with the saved licence.");
    });

    private Task Activate() => Run(async () =>
    {
        await Activation.ActivateAsync(_email, _password);
        Ui.Show("Activated.");
    });

    private Task Release()
    {
        // The first press only sets _confirm, which changes the button label; the second press
        // deactivates the licence and moves to /activate.
        if (!_confirm) { _confirm = true; return Task.CompletedTask; }
        return Run(async () =>
        {
            await Activation.DeactivateAsync();
            Navigation.NavigateTo("/activate", forceLoad: false);
        });
    }

    private Task LoadRenewal() => Run(async () => _renewal = await Activation.RenewalInfoAsync());

    private Task Renew(long priceId) => Run(async () =>
    {
        var order = await Activation.RenewAsync(priceId, _coupon);
        // Only a Fulfilled order triggers a licence refresh; any other status is reported by its
        // number, and the reloaded _renewal then shows it as an open order.
        if (order.Status == "Fulfilled")
        {
            await Activation.RefreshAsync();
            Ui.Show("Renewed. Thank you.");
        }
        else
        {
            Ui.Show($"Order {order.OrderNo} created.");
        }
        _renewal = await Activation.RenewalInfoAsync();
    });

    private Task SendReference(long orderId) => Run(async () =>
    {
        await Activation.SendPaymentReferenceAsync(orderId, _reference);
        _reference = "";
        _renewal = await Activation.RenewalInfoAsync();
        Ui.Show("Reference sent. We will confirm the payment.");
    });

    private Task CheckPayment() => Run(async () =>
    {
        var refreshed = await Activation.RefreshAsync();
        _renewal = await Activation.RenewalInfoAsync();
        if (!refreshed) Ui.Error("Could not reach the server.");
        else Ui.Show(
            Licence.CanWrite && _renewal.Open is null ? "Your subscription is up to date." : "Not confirmed yet.");
    });

    private Task Check() => Run(async () =>
    {
        // A message is shown only when CheckAsync returns null.
        if (await Updates.CheckAsync(AppPlatform.Version) is null) Ui.Show("No update found.");
    });

    private Task Install() => Run(() => AppPlatform.InstallUpdateAsync(Updates));
}
