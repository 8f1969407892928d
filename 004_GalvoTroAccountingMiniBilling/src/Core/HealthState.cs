/*
 * Names four health outcomes, and Good is the default value.
 */
namespace GalvoTro.Accounting.MiniBilling.Core;

public enum HealthState { Good, Fixed, Attention, Critical }
