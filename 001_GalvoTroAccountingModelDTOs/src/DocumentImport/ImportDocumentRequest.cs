/*
 * Holds the string codes for importable document types and AI providers, plus case-insensitive
 * purchase classification and arrays listing the accepted codes.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.DocumentImport;

public static class ImportDocumentTypes
{
    public const string PurchaseOrder = "PurchaseOrder";
    public const string PurchaseQuotation = "PurchaseQuotation";
    public const string PurchaseInvoice = "PurchaseInvoice";
    public const string PurchaseCreditNote = "PurchaseCreditNote";
    public const string PurchaseDebitNote = "PurchaseDebitNote";

    public const string SalesOrder = "SalesOrder";
    public const string SalesInvoice = "SalesInvoice";
    public const string SalesCreditNote = "SalesCreditNote";
    public const string SalesDebitNote = "SalesDebitNote";

    public const string Auto = "Auto";

    /// <summary>
    /// Matches on the prefix alone, ignoring case, so "purchaseInvoice" gives true while Auto and
    /// every Sales type give false; a null argument throws.
    /// </summary>
    public static bool IsPurchase(string t) => t.StartsWith("Purchase", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Lists the nine concrete types and leaves out Auto.
    /// </summary>
    public static readonly string[] All =
    [
        PurchaseQuotation, PurchaseOrder, PurchaseInvoice, PurchaseCreditNote, PurchaseDebitNote,
        SalesOrder, SalesInvoice, SalesCreditNote, SalesDebitNote
    ];
}

public static class AiProviderCodes
{
    public const string OpenAi = "OpenAI";
    public const string Claude = "Claude";
    public const string Gemini = "Gemini";

    public static readonly string[] All = [OpenAi, Claude, Gemini];
}
