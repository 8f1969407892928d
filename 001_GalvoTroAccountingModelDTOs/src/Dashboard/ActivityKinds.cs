/*
 * Holds four lowercase string constants naming dashboard activity kinds: sale, purchase, receipt
 * and payment.
 */
namespace GalvoTro.Accounting.Model.DTOs.Dashboard;

public static class ActivityKinds
{
    public const string Sale     = "sale";
    public const string Purchase = "purchase";
    public const string Receipt  = "receipt";
    public const string Payment  = "payment";
}
