/*
 * Fills the _ops table with string keys, each mapped to a bundle of async delegates, so callers
 * can reach the HTTP services by entity name. Top-level keys get a three-argument paged list
 * delegate whose result goes through J.Page. Their "-detail" partners get delegates for fetch by
 * id, for create and update from an object passed through J.To<T> with the matching request type,
 * and for delete, whose result is handed to Gone. Product child keys take the product id first. A
 * few keys carry a single id-based action. Services are resolved once and captured by the lambdas,
 * so no service call runs until an entry's delegate is invoked.
 */
using System.Net.Http.Json;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Accounting;
using GalvoTro.Accounting.Model.DTOs.Banking;
using CreateBankAccountRequest = GalvoTro.Accounting.Model.DTOs.Banking.CreateBankAccountRequest;
using GalvoTro.Accounting.Model.DTOs.Commercial;
using GalvoTro.Accounting.Model.DTOs.Customer;
using GalvoTro.Accounting.Model.DTOs.Inventory;
using GalvoTro.Accounting.Model.DTOs.Store;
using GalvoTro.Accounting.Model.DTOs.Vendor;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed partial class EntityRegistry
{
    void Register()
    {
        var a = _ops;
        // Shared service instances (one per shared service).
        var masters = PS.Svc<IAccountingMastersHttpService>();
        // Each service is resolved once here and captured by every lambda that uses it, so all
        // later calls for those keys go to this same instance.
        var customers = PS.Svc<ICustomerHttpService>();
        var vendors = PS.Svc<IVendorHttpService>();
        var commercial = PS.Svc<ICommercialHttpService>();
        var banking = PS.Svc<IBankingHttpService>();

        // -------------------------------------------- master
        a["account-group"] = new(async (s, p, n) => J.Page(await masters.GetAccountGroupsAsync(
                s, p, n)));
        // Detail entries pass their delegates in a fixed order: fetch, create, update, delete.
        // Keys further down that offer fewer operations either leave the trailing ones out or pass
        // null for a missing one.
        a["account-group-detail"] = new(async id => J.One(await masters.GetAccountGroupAsync(
            id)), async o => J.One(await masters.CreateAccountGroupAsync(
            J.To<CreateAccountGroupRequest>(o))), async (id, o) => J.One(await masters.UpdateAccountGroupAsync(
            id, J.To<UpdateAccountGroupRequest>(o))), async id => Gone(await masters.DeleteAccountGroupAsync(
                id)));
        a["ledger"] = new(async (s, p, n) => J.Page(await masters.GetLedgersAsync(
                s, p, n)));
        a["ledger-detail"] = new(async id => J.One(await masters.GetLedgerAsync(
            id)), async o => J.One(await masters.CreateLedgerAsync(
            J.To<CreateLedgerAccountRequest>(o))), async (id, o) => J.One(await masters.UpdateLedgerAsync(
            id, J.To<UpdateLedgerAccountRequest>(o))), async id => Gone(await masters.DeleteLedgerAsync(
                id)));
        a["customer"] = new(async (s, p, n) => J.Page(await customers.GetCustomersAsync(
                s, p, n)));
        a["customer-detail"] = new(async id => J.One(await customers.GetCustomerAsync(
            id)), async o => J.One(await customers.CreateCustomerAsync(
            J.To<CreateCustomerRequest>(o))), async (id, o) => J.One(await customers.UpdateCustomerAsync(
            id, J.To<UpdateCustomerRequest>(o))), async id => Gone(await customers.DeleteCustomerAsync(
                id)));
        a["vendor"] = new(async (s, p, n) => J.Page(await vendors.GetVendorsAsync(
                s, p, n)));
        a["vendor-detail"] = new(async id => J.One(await vendors.GetVendorAsync(
            id)), async o => J.One(await vendors.CreateVendorAsync(
            J.To<CreateVendorRequest>(o))), async (id, o) => J.One(await vendors.UpdateVendorAsync(
            id, J.To<UpdateVendorRequest>(o))), async id => Gone(await vendors.DeleteVendorAsync(
                id)));
        a["product"] = new(async (s, p, n) => J.Page(await commercial.GetProductsAsync(
                s, p, n)));
        a["product-detail"] = new(async id => J.One(await commercial.GetProductAsync(
            id)), async o => J.One(await commercial.CreateProductAsync(
            J.To<CreateProductRequest>(o))), async (id, o) => J.One(await commercial.UpdateProductAsync(
            id, J.To<UpdateProductRequest>(o))), async id => Gone(await commercial.DeleteProductAsync(
                id)));
        // The bank pair uses the Banking CreateBankAccountRequest, pinned by the using alias at
        // the top, so the name resolves to that type and not to any other type with the same name.
        a["bank"] = new(async (s, p, n) => J.Page(await banking.GetBankAccountsAsync(
                s, p, n)));
        a["bank-detail"] = new(async id => J.One(await banking.GetBankAccountAsync(
            id)), async o => J.One(await banking.CreateBankAccountAsync(
            J.To<CreateBankAccountRequest>(o))), async (id, o) => J.One(await banking.UpdateBankAccountAsync(
            id, J.To<UpdateBankAccountRequest>(o))), async id => Gone(await banking.DeleteBankAccountAsync(
                id)));
        a["cash-account"] = new(async (s, p, n) => J.Page(await banking.GetCashAccountsAsync(
                s, p, n)));
        // Cash accounts get only fetch and create delegates, so no update or delete is registered
        // for this key.
        a["cash-account-detail"] = new(async id => J.One(await banking.GetCashAccountAsync(
            id)), async o => J.One(await banking.CreateCashAccountAsync(
            J.To<CreateCashAccountRequest>(o))));

        {
            // These services are scoped to this block and used only by the product and inventory
            // keys inside it.
            var productSvc = PS.Svc<IProductHttpService>();
            var media = PS.Svc<IProductMediaHttpService>();
            var inv = PS.Svc<IInventoryHttpService>();
            // Product child lists take the product id in place of the search and paging arguments,
            // and create posts the object under that product id. The list result goes through Ls
            // rather than J.Page.
            a["product-document"] = new(async pid =>
            {
                var r = await media.GetDocumentsAsync(pid);
                return Ls(r);
            }, async (pid, o) => J.One(await media.CreateDocumentAsync(
                pid, J.To<CreateProductDocumentRequest>(o))));
            // Document detail needs both the product id and the document id for fetch, update and
            // delete.
            a["product-document-detail"] = new(async (pid, id) =>
            {
                var r = await media.GetDocumentAsync(pid,
                    id);
                return J.One(r);
            }, async (pid, id, o) => J.One(await media.UpdateDocumentAsync(pid,
                id, J.To<UpdateProductDocumentRequest>(o))), async (pid, id) => Gone(await media.DeleteDocumentAsync(pid,
                    id)));
            a["product-store-detail"] = new(async pid =>
            {
                // There is one store-detail row at most:
                var one = await productSvc.GetProductStoreDetailAsync(pid);
                // The single result is rewrapped as an ApiResult holding a list, with Success and
                // Message copied across. Data is an empty list when the call failed or returned no
                // data; otherwise it is a list holding the one converted element. For example, a
                // successful call with data gives Data a Count of 1, while a failed call gives
                // Count 0 and keeps the original Message.
                var env = new ApiResult<List<JsonElement>> { Success = one.Success, Message = one.Message };
                env.Data = !one.Success || one.Data == null ? new()
                    : new List<JsonElement> { J.ToEl(one.Data) };
                return env;
            }, async (pid, o) => J.One(await productSvc.UpsertProductStoreDetailAsync(
                pid, J.To<UpsertProductStoreDetailRequest>(o))));
            // The detail key has no fetch delegate. Its update ignores the row id and upserts by
            // product id, the same call the parent key's create makes, so editing and creating
            // both end in UpsertProductStoreDetailAsync.
            a["product-store-detail-detail"] = new(null, async (pid, id, o) => J.One(await productSvc.UpsertProductStoreDetailAsync(
                pid, J.To<UpsertProductStoreDetailRequest>(o))));
            // Stock for one product is listed by product id only, and no product-stock detail key
            // is registered here.
            a["product-stock"] = new(async pid => Ls(await inv.GetStockBalancesByProductAsync(pid)));
            a["stock-balance"] = new(async (s, p, n) => J.Page(await inv.GetStockBalancesAsync(
                s, p, n)));
            // Stock balances can be fetched, created and updated, but no delete delegate is
            // passed.
            a["stock-balance-detail"] = new(async id => J.One(await inv.GetStockBalanceAsync(id)), async o => J.One(await inv.CreateStockBalanceAsync(J.To<CreateStockBalanceRequest>(o))), async (id, o) => J.One(await inv.UpdateStockBalanceAsync(id, J.To<UpdateStockBalanceRequest>(o))));
            a["stock-transaction"] = new(async (s, p, n) => J.Page(await inv.GetStockTransactionsAsync(
                s, p, n)));
            // Stock transactions are read-only here, with only a fetch by id.
            a["stock-transaction-detail"] = new(async id => J.One(await inv.GetStockTransactionAsync(id)));
            a["stock-adjustment"] = new(async (s, p, n) => J.Page(await inv.GetStockAdjustmentsAsync(
                s, p, n)));
            a["stock-adjustment-detail"] = new(async id => J.One(await inv.GetStockAdjustmentAsync(id)), async o => J.One(await inv.CreateStockAdjustmentAsync(J.To<CreateStockAdjustmentRequest>(o))), async (id, o) => J.One(await inv.UpdateStockAdjustmentAsync(id, J.To<UpdateStockAdjustmentRequest>(o))), async id => Gone(await inv.DeleteStockAdjustmentAsync(id)));
            // Approve and post are separate keys, each carrying one id-based delegate that calls
            // the matching service action and returns its result through J.One.
            a["stock-adjustment-approve-action"] = new(async id => J.One(await inv.ApproveStockAdjustmentAsync(id)));
            a["stock-adjustment-post"] = new(async id => J.One(await inv.PostStockAdjustmentAsync(id)));
            a["issue"] = new(async (s, p, n) => J.Page(await inv.GetMaterialIssuesAsync(
                s, p, n)));
            // Material issues pass null in the slot between fetch and delete, leaving only those
            // two operations on this key.
            a["issue-detail"] = new(async id => J.One(await inv.GetMaterialIssueAsync(id)), null, async id => Gone(await inv.DeleteMaterialIssueAsync(id)));
            a["issue-approve-action"] = new(async id => J.One(await inv.ApproveMaterialIssueAsync(id)));
            a["issue-post"] = new(async id => J.One(await inv.PostMaterialIssueAsync(id)));
            a["stock-reservation"] = new(async (s, p, n) => J.Page(await inv.GetStockReservationsAsync(
                s, p, n)));
            // Reservations follow the same fetch-and-delete shape as material issues.
            a["stock-reservation-detail"] = new(async id => J.One(await inv.GetStockReservationAsync(id)), null, async id => Gone(await inv.DeleteStockReservationAsync(id)));
            a["batch-serial-tracking"] = new(async (s, p, n) => J.Page(await inv.GetBatchSerialTrackingsAsync(
                s, p, n)));
            a["batch-serial-tracking-detail"] = new(async id => J.One(await inv.GetBatchSerialTrackingAsync(id)), async o => J.One(await inv.CreateBatchSerialTrackingAsync(J.To<CreateBatchSerialTrackingRequest>(o))), async (id, o) => J.One(await inv.UpdateBatchSerialTrackingAsync(id, J.To<UpdateBatchSerialTrackingRequest>(o))), async id => Gone(await inv.DeleteBatchSerialTrackingAsync(id)));
            // The total-packet keys are served by the valuation snapshot calls, and their detail
            // key is fetch-only.
            a["total-packet"] = new(async (s, p, n) => J.Page(await inv.GetValuationSnapshotsAsync(
                s, p, n)));
            a["total-packet-detail"] = new(async id => J.One(await inv.GetValuationSnapshotAsync(id)));
            // Employee keys go through the inventory service, with fetch, create, update and
            // delete on the detail key.
            a["branch-employee"] = new(async (s, p, n) => J.Page(await inv.GetEmployeesAsync(
                s, p, n)));
            a["branch-employee-detail"] = new(async id => J.One(await inv.GetEmployeeAsync(id)), async o => J.One(await inv.CreateEmployeeAsync(J.To<CreateEmployeeRequest>(o))), async (id, o) => J.One(await inv.UpdateEmployeeAsync(id, J.To<UpdateEmployeeRequest>(o))), async id => Gone(await inv.DeleteEmployeeAsync(id)));
        }
    }
}
