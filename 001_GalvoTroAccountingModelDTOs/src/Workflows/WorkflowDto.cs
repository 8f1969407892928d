/*
 * Mutable shapes describing a workflow: a summary with its counts, a detail that pairs that
 * summary with a list of steps, and each step with its link, button text, status and completion.
 */
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Workflows;

public sealed class WorkflowSummary
{
    public string Key { get; set; } = "";
    public string Group { get; set; } = "";
    public string Title { get; set; } = "";
    public string Summary { get; set; } = "";
    public string Icon { get; set; } = "";
    public int Checked { get; set; }

    public int Done { get; set; }

    public int StepCount { get; set; }
}

public sealed class WorkflowDetail
{
    /// <summary>
    /// Both start non-null, so a new detail has an empty summary and no steps.
    /// </summary>
    public WorkflowSummary Workflow { get; set; } = new();
    public List<WorkflowStep> Steps { get; set; } = new();
}

public sealed class WorkflowStep
{
    public int Number { get; set; }
    public string Title { get; set; } = "";
    public string Entity { get; set; } = "";
    public string Action { get; set; } = "";
    public string Result { get; set; } = "";
    public string Href { get; set; } = "";
    public string Button { get; set; } = "";
    public string Status { get; set; } = "";
    public bool Optional { get; set; }
    /// <summary>
    /// Nullable, so completion can be left unset.
    /// </summary>
    public bool? Completed { get; set; }
}
