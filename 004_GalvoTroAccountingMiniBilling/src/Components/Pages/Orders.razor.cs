/*
 * Lists orders between two dates (both default to today) that match the search text, and reloads
 * whenever parameters are set or the search changes. A "q" query value seeds the search and widens
 * the range. One row at a time can be opened to enter a cancellation reason, and Cancel reports
 * the result and reloads.
 */
namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;

public partial class Orders : ComponentBase
{
    [Inject]
    private OrderService Service { get; set; } = null!;
    [Inject]
    private UiState Ui { get; set; } = null!;

    [SupplyParameterFromQuery(Name = "q")]
    private string? Query { get; set; }

    private List<OrderListItem> _items = [];
    private DateOnly _from = DateOnly.FromDateTime(DateTime.Today);
    private DateOnly _to = DateOnly.FromDateTime(DateTime.Today);
    private string _search = "";
    private int? _open;
    private string _reason = "";

    protected override Task OnParametersSetAsync()
    {
        if (!string.IsNullOrEmpty(Query))
        {
            _search = Query;
            // With a query, _from becomes two years before _to, so for a _to of today the list
            // covers the last two years.
            _from = _to.AddYears(-2);
        }

        return Load();
    }

    private async Task Load() =>
        _items = await Service.ListAsync(_from, _to, _search);

    private async Task Search(ChangeEventArgs e)
    {
        // A null input value becomes an empty string, so the search text is never null.
        _search = e.Value?.ToString() ?? "";
        await Load();
    }

    private void Open(int id)
    {
        // Clicking the open row again closes it, and clicking another row switches to it. The
        // reason is cleared in both cases, so no text carries over between rows.
        _open = _open == id ? null : id;
        _reason = "";
    }

    private async Task Cancel(int id)
    {
        try
        {
            await Service.CancelAsync(id, _reason);
            Ui.Show("Bill cancelled.");
            _open = null;
        }
        catch (Exception e)
        {
            Ui.Error(e.Message);
        }

        // Reloads whether or not the cancel succeeded.
        await Load();
    }
}
