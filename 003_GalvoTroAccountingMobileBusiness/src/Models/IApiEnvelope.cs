/*
 * Declares the status fields an API reply carries: success, message and a transient flag.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Models
{
    public interface IApiEnvelope
    {
        bool Success { get; set; }
        string Message { get; set; }
        bool IsTransient { get; set; }
    }
}
