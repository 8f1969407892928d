/*
 * Holds the string keys of the app's feature areas as constants, so callers compare against one
 * spelling. Each key is lowercase with hyphens between words, such as "account-group" for account
 * groups and "reports-bi" for BI reports.
 */
using System.Runtime.CompilerServices;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public static class Feature
    {
        public const string AccountGroups = "account-group";

        public const string Ledgers = "ledger";

        public const string Customers = "customer";

        public const string Vendors = "vendor";

        public const string Products = "product";

        public const string Sales = "sales";

        public const string Purchases = "purchases";

        public const string Payments = "payments";

        public const string Banking = "banking";

        public const string Reports = "reports";

        public const string BiReports = "reports-bi";

        public const string CompanySetup = "company-setup";
    }
}
