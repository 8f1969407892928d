/*
 * Names six licence states, and NotActivated is the default value.
 */
namespace GalvoTro.Accounting.MiniBilling.Core;

public enum LicenceState { NotActivated, Active, Grace, ReadOnly, ClockProblem, Invalid }
