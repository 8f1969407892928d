
/*
 * Lists the document kinds, from order and invoice to delivery and receiving notes.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public enum DocKind
    {
        Order,
        Invoice,
        CreditNote,
        DebitNote,
        Quotation,
        DeliveryNote,
        ReceivingNote
    }
}
