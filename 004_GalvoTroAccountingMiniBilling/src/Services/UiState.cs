using GalvoTro.Accounting.MiniBilling.Core;
using DTO = GalvoTro.Accounting.Model.DTOs;

namespace GalvoTro.Accounting.MiniBilling.Services;

// Shell-level UI state: a short message line above the content area, and the bill
// queued for the on-screen print page. A screen cannot reach into the shell, so
// this is how a saved bill reaches the print area and its line is shared.
public sealed class UiState
{
    // The bill the on-screen print page should show, and its footer.
    public DTO.Pos.PosBillResponse? PrintBill { get; private set; }
    public string? PrintFooter { get; private set; }

    public ReportTable? PrintReport { get; private set; }
    public string? PrintSubtitle { get; private set; }

    public event Action? Changed;

    public string? Message { get; private set; }
    public bool IsError { get; private set; }

    public void Show(string message) => Set(message, false);
    public void Error(string message) => Set(message, true);

    private void Set(string message, bool error)
    {
        Message = message;
        IsError = error;
        Changed?.Invoke();

        // Clears itself unless something newer has taken its place meanwhile;
        // an error stays on screen a little longer than a success.
        int turn = ++_turn;
        // Each message takes a new turn, and only the latest one clears itself. If A is shown at 0
        // s and B at 2 s, A's timer at 4 s finds a newer turn and leaves B, which clears at 6 s.
        _ = Task.Delay(error ? 7000 : 4000).ContinueWith(_ =>
        {
            if (turn == _turn) { Message = null; Changed?.Invoke(); }
        });
    }
    private int _turn;

    public void SetPrintBill(DTO.Pos.PosBillResponse bill, string footer, Model.Printing.PrintPaper paper)
    {
        // A bill replaces any report and a report replaces any bill, so the print page shows one
        // thing. WritePdfAsync relies on this.
        PrintBill = bill; PrintFooter = footer; PrintPaper = paper; PrintReport = null;
        Changed?.Invoke();
    }

    public void SetPrintReport(ReportTable report, string subtitle)
    {
        // PrintPaper keeps the last bill's paper, but WritePdfAsync ignores it while a report is
        // showing.
        PrintReport = report; PrintSubtitle = subtitle; PrintBill = null;
        Changed?.Invoke();
    }

    // The paper the print page is laid out for.
    public Model.Printing.PrintPaper PrintPaper { get; private set; } = Model.Printing.PrintPaper.A4;
}
