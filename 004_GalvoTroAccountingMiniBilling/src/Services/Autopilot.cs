using GalvoTro.Accounting.MiniBilling.Core;
using DTO = GalvoTro.Accounting.Model.DTOs;

namespace GalvoTro.Accounting.MiniBilling.Services;

// Things that should happen without being asked, and without the cashier
// having to notice.
//
// Every tick the licence clock is touched. The heavier things - refreshing the
// subscription, running the health checks, looking for an update - happen in
// the background every few hours.
public sealed class Autopilot(LicenceService licence, ActivationClient activation,
    HealthService health, UpdateService updates, UiState ui, FileLog log)
{
    private static readonly TimeSpan Tick = TimeSpan.FromMinutes(10);
    private static readonly TimeSpan Full = TimeSpan.FromHours(4);
    private bool _started;
    /// <summary>
    /// Starting at MinValue makes the first pass run the full round at once.
    /// </summary>
    private DateTime _lastFull = DateTime.MinValue;

    public void Start()
    {
        // A second Start call does not begin a second loop.
        if (_started) return;
        _started = true;
        _ = Task.Run(LoopAsync);
    }

    private async Task LoopAsync()
    {
        while (true)
        {
            // Every tick, so a clock set back cannot bring a lapsed
            // subscription back to work.
            await Step("Clock", () => licence.TouchClockAsync());

            if (DateTime.UtcNow - _lastFull >= Full)
            {
                // Stamped before the work, so a failing round waits the full four hours instead of
                // retrying every tick.
                _lastFull = DateTime.UtcNow;
                await Step("Subscription", () => activation.RefreshAsync());
                await Step("Health", async () =>
                {
                    // Only items the health run fixed by itself are announced: one shows its own
                    // detail, several just a count.
                    List<HealthItem> fixedNow = (await health.RunAsync()).Items
                        .Where(i => i.State == HealthState.Fixed).ToList();
                    if (fixedNow.Count > 0)
                        ui.Show(fixedNow.Count == 1
                            ? fixedNow[0].Detail
                            : $"{fixedNow.Count} things were taken care of automatically.");
                });
                await Step("Update", () => updates.CheckAsync(AppPlatform.Version));
            }
            // The wait starts after the round ends, so ticks are 10 minutes apart plus the work's
            // own time.
            await Task.Delay(Tick);
        }
    }

    /// <summary>
    /// Each step's exception is logged and swallowed, so one failure neither stops the loop nor
    /// skips the later steps.
    /// </summary>
    private async Task Step(string area, Func<Task> work)
    {
        try { await work(); }
        catch (Exception ex) { log.Error(area, ex); }
    }
}
