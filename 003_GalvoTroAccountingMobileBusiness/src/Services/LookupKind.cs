/*
 * The values run from Customer at zero to DocumentType at twenty-three in declaration order, so
 * inserting a member renumbers every later one.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Kinds of master data that can be looked up.</summary>
public enum LookupKind
{
    Customer,
    Vendor,
    Product,
    Category,
    Uom,
    Warehouse,
    PaymentTerm,
    TaxCode,
    TaxTreatment,
    Ledger,
    AccountGroup,
    BankAccount,
    CashAccount,
    CashBankAccount,
    PaymentMode,
    State,
    Currency,
    HsnSac,
    PriceList,
    FinancialYear,
    Brand,
    Attribute,
    CostCenter,
    DocumentType,
}
