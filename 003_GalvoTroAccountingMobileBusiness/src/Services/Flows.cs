namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>One step in a process map — a page you can open. NewHref/NewLabel is an
/// optional create entry for the step.</summary>
public sealed record FlowStep(string Title, string Hint, string Icon, string Href, string Feature,
    string[] Cycle, string NewHref = null, string NewLabel = null);

/// <summary>A guided process map: its steps in order.</summary>
public sealed record Flow(string Key, string Title, string Sub, string Icon, List<FlowStep> Steps);

/// <summary>A pending task: how many items wait (and their total, when known),
/// with the page that handles them.</summary>
public sealed record NextTask(string Title, string Hint, string Icon, string Href,
    int Count, decimal? Amount, string Button);
