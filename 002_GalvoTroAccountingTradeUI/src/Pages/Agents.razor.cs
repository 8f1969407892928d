/*
 * Lists trade agents, lets one agent be edited and saved, and shows a chosen agent's commission
 * statement for the from–to range. Recording a commission payment or changing an invoice's agent
 * posts to the API, then reloads the agent list and the open statement. Every API call goes
 * through Run, and a null or false result skips the follow-up steps.
 */
using GalvoTro.Accounting.Model.DTOs.Trade;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Trade.UI.Pages;

public partial class Agents : TradeScreen
{
    private List<AgentDto> agents = new();
    private AgentDto edit = new();

    /// <summary>
    /// Starts the range on 1 April of the current year from April onward, and of the previous year
    /// in January to March.
    /// </summary>
    private DateOnly from = new(DateTime.Today.Month >= 4 ? DateTime.Today.Year : DateTime.Today.Year - 1, 4, 1);
    private DateOnly to = DateOnly.FromDateTime(DateTime.Today);

    private CommissionStatementDto? statement;
    private decimal payAmount;
    private string? payNote;

    private string? invoiceNo;
    private int? invoiceAgent;
    private decimal? invoicePct;

    protected override Task OnInitializedAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        var list = await Run(() => Api.GetAsync<List<AgentDto>>("api/trade/agents"));

        // Keeps the current list when the call yields null.
        agents = list ?? agents;
    }

    /// <summary>
    /// Edits a copy, so the listed row stays unchanged until the save succeeds.
    /// </summary>
    private void Edit(AgentDto a) => edit = new AgentDto
    {
        Id = a.Id,
        Name = a.Name,
        Type = a.Type,
        Phone = a.Phone,
        CommissionPct = a.CommissionPct,
        PayableOn = a.PayableOn,
        IsActive = a.IsActive
    };

    private async Task SaveAsync()
    {
        var saved = await Run(() => Api.PostAsync<AgentDto>("api/trade/agents", edit));

        if (saved is null) return;

        edit = new AgentDto();

        await LoadAsync();

        Notice = "Saved.";
    }

    private async Task OpenAsync(int id)
    {
        // Invariant formatting keeps the dates in yyyy-MM-dd form whatever the culture.
        statement = await Run(() => Api.GetAsync<CommissionStatementDto>(FormattableString.Invariant($"api/trade/agents/{id}/statement?from={from:yyyy-MM-dd}&to={to:yyyy-MM-dd}")));
    }

    private Task ReloadAsync() => statement is null ? Task.CompletedTask : OpenAsync(statement.Agent.Id);

    private async Task PayAsync()
    {
        // The id is captured first because reopening the statement replaces it.
        var agentId = statement!.Agent.Id;

        var paid = await Run(() => Api.PostAsync<CommissionPaymentDto>("api/trade/commission-payments", new CommissionPaymentDto
        {
            AgentId = agentId,
            PaidOn = DateOnly.FromDateTime(DateTime.Today),
            Amount = payAmount,
            Note = payNote
        }));

        if (paid is null) return;

        payAmount = 0;
        payNote = null;

        await LoadAsync();

        await OpenAsync(agentId);

        Notice = "Payment recorded.";
    }

    private async Task SetInvoiceAsync()
    {
        var done = await Run(() => Api.PostAsync<bool>("api/trade/invoice-agent", new InvoiceAgentRequest
        {
            DocumentNo = invoiceNo!,
            AgentId = invoiceAgent,
            CommissionPct = invoicePct
        }));

        // A false result leaves the lists and notice unchanged.
        if (!done) return;

        await LoadAsync();

        await ReloadAsync();

        Notice = "Invoice " + invoiceNo + " updated.";
    }
}
