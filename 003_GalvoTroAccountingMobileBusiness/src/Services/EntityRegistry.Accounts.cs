/*
 * Builds the catalogue of record kinds the app manages, inside the EntityRegistry constructor.
 * Each Add call supplies an EntityDef. Its Key names the kind, its Item lambdas turn a list item
 * into a title, subtitle, trailing text and badge, DetailFields lists the properties for a detail
 * view, and Fields describes the edit form. The List, Get, Create, Update and Delete delegates
 * capture the injected HTTP services, so a caller holding only an EntityDef can page, read and
 * write records without knowing which service backs them. Definitions are keyed in a
 * case-insensitive dictionary, and the last two calls register the product-management and
 * organization kinds.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Model.DTOs.Accounting;
using GalvoTro.Accounting.Model.DTOs.Banking;
using BankAccountResponse = GalvoTro.Accounting.Model.DTOs.Banking.BankAccountResponse;
using CreateBankAccountRequest = GalvoTro.Accounting.Model.DTOs.Banking.CreateBankAccountRequest;
using GalvoTro.Accounting.Model.DTOs.Commercial;
using GalvoTro.Accounting.Model.DTOs.Customer;
using GalvoTro.Accounting.Model.DTOs.Vendor;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Central, declarative catalogue of every entity the app can manage.
/// Each <see cref="EntityDef"/> carries its metadata, detail layout, typed edit fields and CRUD delegates.
/// </summary>
public sealed partial class EntityRegistry
{
    /// <summary>
    /// Receives every service that any definition's delegates call. The lambdas capture these
    /// parameters directly rather than copying them into fields, so each delegate keeps calling the
    /// exact instance passed here for as long as the registry lives. Only customers, vendors,
    /// masters, commercial and banking are used by the definitions written out in this constructor.
    /// The remaining parameters reach definitions only through the two Register calls at the end,
    /// and commercial is passed on there as well.
    /// </summary>
    public EntityRegistry(
        ICustomerHttpService customers, IVendorHttpService vendors,
        IAccountingMastersHttpService masters, ICommercialHttpService commercial,
        IBankingHttpService banking, IExtraMastersService extra, IBrandHttpService brands,
        IProductAttributeHttpService attributes, IProductMediaHttpService media,
        IProductHttpService productSvc,
        IStoreCollectionHttpService collections,
        IInventoryHttpService inventory, IOrganizationHttpService org, AuthService auth)
    {
        // Keys compare with StringComparer.OrdinalIgnoreCase, so looking up "Customer" or
        // "CUSTOMER" finds the definition added as "customer". Ordinal comparison matches
        // character codes without culture-specific rules. The dictionary is created before the
        // first Add call, so it exists when any definition is registered.
        _defs = new(StringComparer.OrdinalIgnoreCase);

        // ─────────────────────────────────── Accounting ───────────────────────────────────

        Add(new EntityDef
        {
            Key = "account-group",
            Title = "Account Group",
            Plural = "Account Groups",
            Icon = "layers",
            Color = "c4",
            ItemTitle = e => J.Str(e, "groupName", "—"),
            ItemSub = e => J.Str(e, "groupCode") + " · " + J.Str(e, "natureOfGroup")
                           + (J.Has(e, "parentGroupName") ? " · under " + J.Str(e, "parentGroupName") : ""),
            ItemBadge = e => J.Bool(e, "isSystemGroup") ? "System" : null,
            DetailFields =
            [
                "groupCode", "groupName", "natureOfGroup", "parentGroupName",
                "affectsGrossProfit", "sortOrder", "isSystemGroup", "isActive"
            ],
            Fields =
            [
                new("groupCode", "Group code", FieldType.Text, true, null, null, "Group", null, true),
                new("groupName", "Group name", FieldType.Text, true),
                new("natureOfGroup", "Nature", FieldType.Select, true, ["Assets", "Liabilities", "Income", "Expenses"]),
                new("parentGroupId", "Parent group", FieldType.Lookup, false, null, LookupKind.AccountGroup, null, null, false, null, "parentGroupName"),
                new("affectsGrossProfit", "Affects gross profit", FieldType.Toggle, false),
                new("sortOrder", "Sort order", FieldType.Int, false, null, null, null, null, false, 0)
            ],
            List = async (s, p, n) => J.Page<AccountGroupListItem>(await masters.GetAccountGroupsAsync(s, p, n)),
            Get = async id => J.One<AccountGroupResponse>(await masters.GetAccountGroupAsync(id)),
            Create = async o => J.One<AccountGroupResponse>(await masters.CreateAccountGroupAsync(J.To<CreateAccountGroupRequest>(o))),
            Update = async (id, o) => J.One<AccountGroupResponse>(await masters.UpdateAccountGroupAsync(id, J.To<UpdateAccountGroupRequest>(o))),
            Delete = async id => Gone<object>(await masters.DeleteAccountGroupAsync(id))
        });

        // Each ledger is tied to a group through the accountGroupId lookup. This lookup is
        // required, whereas parentGroupId on the account-group definition above is optional, so a
        // ledger cannot be saved without a group while a group may sit at the top level. The
        // lookup's last argument names accountGroupName, the property that ItemSub and
        // DetailFields read, while the form itself holds the id. For example, code "L-10" in group
        // "Cash-in-hand" gives the subtitle "L-10 · Cash-in-hand". The bank, cash and control
        // toggles are set independently of the accountType selection, and isActive appears only in
        // DetailFields, with no entry in Fields.
        Add(new EntityDef
        {
            Key = "ledger",
            Title = "Ledger Account",
            Plural = "Ledger Accounts",
            Icon = "book",
            Color = "c1",
            ItemTitle = e => J.Str(e, "accountName", "—"),
            ItemSub = e => J.Str(e, "accountCode") + " · " + J.Str(e, "accountGroupName"),
            ItemTrail = e => J.Str(e, "accountType"),
            ItemBadge = e => J.Bool(e, "isSystemAccount") ? "System" : null,
            DetailFields =
            [
                "accountCode", "accountName", "accountGroupName", "accountType",
                "isBankAccount", "isCashAccount", "isControlAccount", "description", "isActive"
            ],
            Fields =
            [
                new("accountCode", "Account code", FieldType.Text, true, null, null, "Account", null, true),
                new("accountName", "Account name", FieldType.Text, true),
                new("accountGroupId", "Account group", FieldType.Lookup, true, null, LookupKind.AccountGroup, null, null, false, null, "accountGroupName"),
                new("accountType", "Account type", FieldType.Select, true, ["General", "Bank", "Cash", "Debtor", "Creditor", "Tax"]),
                new("isBankAccount", "Bank account", FieldType.Toggle, false),
                new("isCashAccount", "Cash account", FieldType.Toggle, false),
                new("isControlAccount", "Control account", FieldType.Toggle, false),
                new("description", "Description", FieldType.Multiline, false)
            ],
            List = async (s, p, n) => J.Page<LedgerAccountListItem>(await masters.GetLedgersAsync(s, p, n)),
            Get = async id => J.One<LedgerAccountResponse>(await masters.GetLedgerAsync(id)),
            Create = async o => J.One<LedgerAccountResponse>(await masters.CreateLedgerAsync(J.To<CreateLedgerAccountRequest>(o))),
            Update = async (id, o) => J.One<LedgerAccountResponse>(await masters.UpdateLedgerAsync(id, J.To<UpdateLedgerAccountRequest>(o))),
            Delete = async id => Gone<object>(await masters.DeleteLedgerAsync(id))
        });

        // ───────────────────────────────────── Parties ─────────────────────────────────────

        Add(new EntityDef
        {
            Key = "customer",
            Title = "Customer",
            Plural = "Customers",
            Icon = "users",
            Color = "c2",
            ItemTitle = e => J.First(e, ["tradeName", "legalName"]) ?? "—",
            ItemSub = e => string.Join(" · ",
                new[] { J.Str(e, "customerCode"), J.Str(e, "phone"), J.Str(e, "gstin") }
                    .Where(x => !string.IsNullOrEmpty(x))),
            ItemBadge = e => J.Str(e, "status"),
            DetailFields =
            [
                "customerCode", "legalName", "tradeName", "customerType", "status",
                "phone", "email", "website", "gstin", "pan", "isRegisteredUnderGst",
                "creditLimit", "creditDays", "defaultDiscountPct", "paymentTermName", "remarks"
            ],
            Fields =
            [
                new("customerCode", "Customer code", FieldType.Text, true, null, null, "Basic details", null, true),
                new("legalName", "Legal name", FieldType.Text, true),
                new("tradeName", "Trade name", FieldType.Text, false),
                new("customerType", "Type", FieldType.Select, false, ["Individual", "Company", "Partnership", "Government", "Dealer", "Distributor", "Retailer"]),
                new("status", "Status", FieldType.Select, false, PartyStatus, null, null, null, false, "Active"),
                new("phone", "Phone", FieldType.Phone, false, null, null, "Contact"),
                new("email", "Email", FieldType.Email, false),
                new("website", "Website", FieldType.Text, false),
                new("gstin", "GSTIN", FieldType.Text, false, null, null, "Tax", "15-character GST number"),
                new("pan", "PAN", FieldType.Text, false),
                new("isRegisteredUnderGst", "Registered under GST", FieldType.Toggle, false),
                new("taxTreatmentId", "Tax treatment", FieldType.Lookup, false, null, LookupKind.TaxTreatment, null, null, false, null, "taxTreatmentName"),
                new("creditLimit", "Credit limit", FieldType.Money, false, null, null, "Commercial"),
                new("creditDays", "Credit days", FieldType.Int, false),
                new("defaultDiscountPct", "Default discount %", FieldType.Number, false),
                new("paymentTermId", "Payment term", FieldType.Lookup, false, null, LookupKind.PaymentTerm, null, null, false, null, "paymentTermName"),
                new("remarks", "Remarks", FieldType.Multiline, false, null, null, "Notes"),
                new("isActive", "Active", FieldType.Toggle, false, null, null, null, null, false, true)
            ],
            List = async (s, p, n) => J.Page<CustomerListItem>(await customers.GetCustomersAsync(s, p, n)),
            Get = async id => J.One<CustomerResponse>(await customers.GetCustomerAsync(id)),
            Create = async o => J.One<CustomerResponse>(await customers.CreateCustomerAsync(J.To<CreateCustomerRequest>(o))),
            Update = async (id, o) => J.One<CustomerResponse>(await customers.UpdateCustomerAsync(id, J.To<UpdateCustomerRequest>(o))),
            Delete = async id => Gone<object>(await customers.DeleteCustomerAsync(id))
        });

        // Follows the customer layout with vendor-specific keys. Its differences are the
        // vendorCode field, the vendorType options, a reverseChargeApplicability toggle and no
        // creditLimit field, so creditDays opens the "Commercial" group instead. ItemTitle uses
        // tradeName and falls back to legalName, then to "—" when J.First gives null. ItemSub
        // drops null or empty parts before joining, so code "V-7", no phone and gstin "G1" produce
        // "V-7 · G1" with no doubled separator. Status shares PartyStatus with customers and
        // starts at "Active". The taxTreatmentId lookup is paired with taxTreatmentName, which
        // DetailFields does not list.
        Add(new EntityDef
        {
            Key = "vendor",
            Title = "Vendor",
            Plural = "Vendors",
            Icon = "truck",
            Color = "c3",
            ItemTitle = e => J.First(e, ["tradeName", "legalName"]) ?? "—",
            ItemSub = e => string.Join(" · ",
                new[] { J.Str(e, "vendorCode"), J.Str(e, "phone"), J.Str(e, "gstin") }
                    .Where(x => !string.IsNullOrEmpty(x))),
            ItemBadge = e => J.Str(e, "status"),
            DetailFields =
            [
                "vendorCode", "legalName", "tradeName", "vendorType", "status",
                "phone", "email", "website", "gstin", "pan", "isRegisteredUnderGst",
                "reverseChargeApplicability", "creditDays", "defaultDiscountPct", "paymentTermName", "remarks"
            ],
            Fields =
            [
                new("vendorCode", "Vendor code", FieldType.Text, true, null, null, "Basic details", null, true),
                new("legalName", "Legal name", FieldType.Text, true),
                new("tradeName", "Trade name", FieldType.Text, false),
                new("vendorType", "Type", FieldType.Select, false, ["Manufacturer", "Wholesaler", "Distributor", "Retailer", "ServiceProvider", "Importer", "Government"]),
                new("status", "Status", FieldType.Select, false, PartyStatus, null, null, null, false, "Active"),
                new("phone", "Phone", FieldType.Phone, false, null, null, "Contact"),
                new("email", "Email", FieldType.Email, false),
                new("website", "Website", FieldType.Text, false),
                new("gstin", "GSTIN", FieldType.Text, false, null, null, "Tax"),
                new("pan", "PAN", FieldType.Text, false),
                new("isRegisteredUnderGst", "Registered under GST", FieldType.Toggle, false),
                new("reverseChargeApplicability", "Reverse charge applicable", FieldType.Toggle, false),
                new("taxTreatmentId", "Tax treatment", FieldType.Lookup, false, null, LookupKind.TaxTreatment, null, null, false, null, "taxTreatmentName"),
                new("creditDays", "Credit days", FieldType.Int, false, null, null, "Commercial"),
                new("defaultDiscountPct", "Default discount %", FieldType.Number, false),
                new("paymentTermId", "Payment term", FieldType.Lookup, false, null, LookupKind.PaymentTerm, null, null, false, null, "paymentTermName"),
                new("remarks", "Remarks", FieldType.Multiline, false, null, null, "Notes"),
                new("isActive", "Active", FieldType.Toggle, false, null, null, null, null, false, true)
            ],
            List = async (s, p, n) => J.Page<VendorListItem>(await vendors.GetVendorsAsync(s, p, n)),
            Get = async id => J.One<VendorResponse>(await vendors.GetVendorAsync(id)),
            Create = async o => J.One<VendorResponse>(await vendors.CreateVendorAsync(J.To<CreateVendorRequest>(o))),
            Update = async (id, o) => J.One<VendorResponse>(await vendors.UpdateVendorAsync(id, J.To<UpdateVendorRequest>(o))),
            Delete = async id => Gone<object>(await vendors.DeleteVendorAsync(id))
        });

        // ───────────────────────────────────── Products ─────────────────────────────────────

        Add(new EntityDef
        {
            Key = "product",
            Title = "Product",
            Plural = "Products",
            Icon = "package",
            Color = "c6",
            ItemTitle = e => J.Str(e, "productName", "—"),
            ItemSub = e => string.Join(" · ",
                new[] { J.Str(e, "productCode"), J.Str(e, "categoryName"), J.Str(e, "uomName") }
                    .Where(x => !string.IsNullOrEmpty(x))),
            ItemBadge = e => J.Bool(e, "isService") ? "Service" : J.Bool(e, "stockTracked") ? "Stock" : null,
            DetailFields =
            [
                "productCode", "productName", "productType", "itemNature", "categoryName", "uomName",
                "sku", "barcode", "isService", "stockTracked", "reorderLevel", "openingStock",
                "defaultSalesDiscountPct", "maxDiscountPct", "taxabilityType", "isExempt", "description", "isActive"
            ],
            Fields =
            [
                new("productCode", "Product code", FieldType.Text, false, null, null, "Basic details", "Leave blank to auto-generate", true),
                new("productName", "Product name", FieldType.Text, true),
                new("productType", "Type", FieldType.Select, false, ["Finished Goods", "Raw Material", "Services", "Trading Goods"]),
                new("itemNature", "Item nature", FieldType.Select, false, ["Trading Goods", "Raw Material", "Consumable", "Office Supplies", "Fixed Asset"]),
                new("categoryId", "Category", FieldType.Lookup, false, null, LookupKind.Category, null, null, false, null, "categoryName"),
                new("uomId", "Unit of measure", FieldType.Lookup, false, null, LookupKind.Uom, null, null, false, null, "uomName"),
                new("sku", "SKU", FieldType.Text, false, null, null, "Identification"),
                new("barcode", "Barcode", FieldType.Text, false),
                new("isService", "This is a service", FieldType.Toggle, false, null, null, "Inventory"),
                new("stockTracked", "Track stock", FieldType.Toggle, false, null, null, null, null, false, true),
                new("reorderLevel", "Reorder level", FieldType.Number, false),
                new("openingStock", "Opening stock", FieldType.Number, false),
                new("hsnSacId", "HSN / SAC", FieldType.Lookup, false, null, LookupKind.HsnSac, "Tax & discount"),
                new("defaultTaxCodeId", "Default tax code", FieldType.Lookup, false, null, LookupKind.TaxCode),
                new("isExempt", "Tax exempt", FieldType.Toggle, false),
                new("defaultSalesDiscountPct", "Sales discount %", FieldType.Number, false),
                new("maxDiscountPct", "Max discount %", FieldType.Number, false),
                new("description", "Description", FieldType.Multiline, false, null, null, "Notes"),
                new("isActive", "Active", FieldType.Toggle, false, null, null, null, null, false, true)
            ],
            List = async (s, p, n) => J.Page<ProductListItem>(await commercial.GetProductsAsync(s, p, n)),
            Get = async id => J.One<ProductResponse>(await commercial.GetProductAsync(id)),
            Create = async o => J.One<ProductResponse>(await commercial.CreateProductAsync(J.To<CreateProductRequest>(o))),
            Update = async (id, o) => J.One<ProductResponse>(await commercial.UpdateProductAsync(id, J.To<UpdateProductRequest>(o))),
            Delete = async id => Gone<object>(await commercial.DeleteProductAsync(id))
        });

        // ───────────────────────────────────── Banking ─────────────────────────────────────

        Add(new EntityDef
        {
            Key = "bank-account",
            Title = "Bank Account",
            Plural = "Bank Accounts",
            Icon = "bank",
            Color = "c1",
            ItemTitle = e => J.Str(e, "bankName", "—"),
            ItemSub = e => Mask(J.Str(e, "accountNumber")) + " · " + J.Str(e, "accountHolderName"),
            ItemTrail = e => J.Str(e, "accountType"),
            DetailFields =
            [
                "bankName", "accountNumber", "accountHolderName", "accountType", "ifsccode",
                "branchName", "swiftCode", "ledgerAccountName", "openingBalance", "isActive"
            ],
            Fields =
            [
                new("bankName", "Bank name", FieldType.Text, true, null, null, "Account"),
                new("accountNumber", "Account number", FieldType.Text, true),
                new("accountHolderName", "Account holder", FieldType.Text, false),
                new("accountType", "Account type", FieldType.Select, false, ["Savings", "Current", "Cash Credit", "Overdraft", "Fixed Deposit"]),
                new("ifsccode", "IFSC code", FieldType.Text, false, null, null, "Branch"),
                new("branchName", "Branch", FieldType.Text, false),
                new("swiftCode", "SWIFT code", FieldType.Text, false),
                new("openingBalance", "Opening balance", FieldType.Money, false, null, null, "Opening balance", "Debit positive, overdrawn negative", true),
                new("openingBalanceDate", "As on", FieldType.Date, false, null, null, null, null, true),
                new("isActive", "Active", FieldType.Toggle, false, null, null, null, null, false, true)
            ],
            List = async (s, p, n) => J.Page<BankAccountListItem>(await banking.GetBankAccountsAsync(s, p, n)),
            Get = async id => J.One<BankAccountResponse>(await banking.GetBankAccountAsync(id)),
            Create = async o => J.One<BankAccountResponse>(await banking.CreateBankAccountAsync(J.To<CreateBankAccountRequest>(o))),
            Update = async (id, o) => J.One<BankAccountResponse>(await banking.UpdateBankAccountAsync(id, J.To<UpdateBankAccountRequest>(o))),
            Delete = async id => Gone<object>(await banking.DeleteBankAccountAsync(id))
        });

        // The form edits only the account name and the active flag. ledgerAccountName and
        // branchName appear in DetailFields and the subtitle, but they come from the service
        // response and have no entry in Fields. ItemSub takes the first of ledgerAccountName and
        // branchName that J.First yields and has no ?? fallback, unlike ItemTitle's "—". Whatever
        // J.First returns when both are absent is therefore passed through as the subtitle.
        // isActive starts as true on the form.
        Add(new EntityDef
        {
            Key = "cash-account",
            Title = "Cash Account",
            Plural = "Cash Accounts",
            Icon = "wallet",
            Color = "c2",
            ItemTitle = e => J.Str(e, "cashAccountName", "—"),
            ItemSub = e => J.First(e, ["ledgerAccountName", "branchName"]),
            DetailFields = ["cashAccountName", "ledgerAccountName", "branchName", "isActive"],
            Fields =
            [
                new("cashAccountName", "Cash account name", FieldType.Text, true, null, null, "Account"),
                new("isActive", "Active", FieldType.Toggle, false, null, null, null, null, false, true)
            ],
            List = async (s, p, n) => J.Page<CashAccountListItem>(await banking.GetCashAccountsAsync(s, p, n)),
            Get = async id => J.One<CashAccountResponse>(await banking.GetCashAccountAsync(id)),
            Create = async o => J.One<CashAccountResponse>(await banking.CreateCashAccountAsync(J.To<CreateCashAccountRequest>(o))),
            Update = async (id, o) => J.One<CashAccountResponse>(await banking.UpdateCashAccountAsync(id, J.To<UpdateCashAccountRequest>(o))),
            Delete = async id => Gone<object>(await banking.DeleteCashAccountAsync(id))
        });

        // The title joins transactionType and bankName, so a debit on "Main" reads "Debit · Main".
        // The subtitle puts the date through Fmt.Date and then adds the reference number, and the
        // trailing text is the amount passed to Fmt.Money with true as its second argument.
        // ItemBadge never returns null: an item with isReconciled true reads "Reconciled", and any
        // other item reads "Unreconciled". The bank is picked through the BankAccount lookup
        // paired with bankName. runningBalance, referenceDocumentType and isReconciled appear only
        // in DetailFields and are not part of the form.
        Add(new EntityDef
        {
            Key = "bank-transaction",
            Title = "Bank Transaction",
            Plural = "Bank Transactions",
            Icon = "activity",
            Color = "c4",
            ItemTitle = e => J.Str(e, "transactionType") + " · " + J.Str(e, "bankName"),
            ItemSub = e => Fmt.Date(J.Date(e, "transactionDate")) + " · " + J.Str(e, "referenceDocumentNo"),
            ItemTrail = e => Fmt.Money(J.Dec(e, "amount"), true),
            ItemBadge = e => J.Bool(e, "isReconciled") ? "Reconciled" : "Unreconciled",
            DetailFields =
            [
                "bankName", "transactionDate", "transactionType", "amount", "runningBalance",
                "referenceDocumentType", "referenceDocumentNo", "description", "isReconciled"
            ],
            Fields =
            [
                new("bankAccountId", "Bank account", FieldType.Lookup, true, null, LookupKind.BankAccount, "Transaction", null, false, null, "bankName"),
                new("transactionDate", "Date", FieldType.Date, true),
                new("transactionType", "Type", FieldType.Select, true, ["Credit", "Debit"]),
                new("amount", "Amount", FieldType.Money, true),
                new("referenceDocumentNo", "Reference no.", FieldType.Text, false),
                new("description", "Description", FieldType.Multiline, false),
                new("isActive", "Active", FieldType.Toggle, false, null, null, null, null, false, true)
            ],
            List = async (s, p, n) => J.Page<BankTransactionListItem>(await banking.GetBankTransactionsAsync(s, p, n)),
            Get = async id => J.One<BankTransactionResponse>(await banking.GetBankTransactionAsync(id)),
            Create = async o => J.One<BankTransactionResponse>(await banking.CreateBankTransactionAsync(J.To<CreateBankTransactionRequest>(o))),
            Update = async (id, o) => J.One<BankTransactionResponse>(await banking.UpdateBankTransactionAsync(id, J.To<UpdateBankTransactionRequest>(o))),
            Delete = async id => Gone<object>(await banking.DeleteBankTransactionAsync(id))
        });

        // Both ends of the transfer use the same CashBankAccount lookup kind. Each lookup names
        // its own display property, fromAccountName or toAccountName, and the title joins these
        // with an arrow, so "Cash" to "Current" reads "Cash → Current". Date, both accounts and
        // amount are required. The status select offers "Draft" and "Posted" and starts at
        // "Draft", and ItemBadge shows the status text exactly as returned. The trailing text
        // passes the amount to Fmt.Money with true, the same way bank transactions do.
        Add(new EntityDef
        {
            Key = "fund-transfer",
            Title = "Fund Transfer",
            Plural = "Fund Transfers",
            Icon = "repeat",
            Color = "c3",
            ItemTitle = e => J.Str(e, "fromAccountName") + " → " + J.Str(e, "toAccountName"),
            ItemSub = e => Fmt.Date(J.Date(e, "transferDate")) + " · " + J.Str(e, "referenceNo"),
            ItemTrail = e => Fmt.Money(J.Dec(e, "amount"), true),
            ItemBadge = e => J.Str(e, "status"),
            DetailFields =
            [
                "transferDate", "fromAccountName", "toAccountName", "amount", "referenceNo", "status", "remarks"
            ],
            Fields =
            [
                new("transferDate", "Date", FieldType.Date, true, null, null, "Transfer"),
                new("fromAccountId", "From account", FieldType.Lookup, true, null, LookupKind.CashBankAccount, null, null, false, null, "fromAccountName"),
                new("toAccountId", "To account", FieldType.Lookup, true, null, LookupKind.CashBankAccount, null, null, false, null, "toAccountName"),
                new("amount", "Amount", FieldType.Money, true),
                new("referenceNo", "Reference no.", FieldType.Text, false),
                new("remarks", "Remarks", FieldType.Multiline, false),
                new("status", "Status", FieldType.Select, false, ["Draft", "Posted"], null, null, null, false, "Draft"),
                new("isActive", "Active", FieldType.Toggle, false, null, null, null, null, false, true)
            ],
            List = async (s, p, n) => J.Page<FundTransferListItem>(await banking.GetFundTransfersAsync(s, p, n)),
            Get = async id => J.One<FundTransferResponse>(await banking.GetFundTransferAsync(id)),
            Create = async o => J.One<FundTransferResponse>(await banking.CreateFundTransferAsync(J.To<CreateFundTransferRequest>(o))),
            Update = async (id, o) => J.One<FundTransferResponse>(await banking.UpdateFundTransferAsync(id, J.To<UpdateFundTransferRequest>(o))),
            Delete = async id => Gone<object>(await banking.DeleteFundTransferAsync(id))
        });

        // Registers the product-management definitions after the core ones. This call is the only
        // place in the constructor that uses extra, brands, attributes, media, productSvc,
        // collections and inventory. commercial, which also backs the "product" definition above,
        // is handed over as well.
        RegisterProductManagement(commercial, extra, brands, attributes, media, productSvc, collections, inventory);
        // Registers the organization definitions as the last step of construction. It passes org
        // and auth, which no definition written out in this constructor uses.
        RegisterOrganization(org, auth);
    }
}
