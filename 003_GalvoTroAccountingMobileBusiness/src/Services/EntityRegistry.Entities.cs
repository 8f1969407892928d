/*
 * Builds the table of mobile entity definitions, each tying a string key to delegates that call
 * the typed organization and banking API services. Entries come in two shapes: unscoped ones fill
 * CreateList, ViewOne, CreateOne, UpdateOne and DeleteOne and work from an item id alone, while
 * company-scoped ones set Company and fill the Scoped delegates, which receive the company id
 * first. Several scoped delegates, such as branch view, update and delete, ignore that id and pass
 * only the item id to the server. Writes pass the payload through J.To with the server's own
 * request DTO type, and responses go through J.One, J.Page, Ls, Pg or Gone before they return. The
 * branch list always asks for page 1 with 20 rows and a null second argument.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Banking;
using GalvoTro.Accounting.Model.DTOs.Organization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// One entry per mobile entity, bound to the server's generated, typed API services.
/// Write shapes are the server's own request DTOs.
/// </summary>
public sealed partial class EntityRegistry
{
  /// <summary>Create/read/update/delete for every mobile entity. Company-scoped
  /// entries receive the signed-in company's id through <c>Company</c>.</summary>
  public EntityDef[] Entities(IBankingHttpService banking, IOrganizationHttpService org, AuthService auth) {
    // The signed-in company id is read each time a scoped delegate runs, not once when the array
    // is built, so the entries follow a change of company. With no company signed in it yields 0,
    // and scoped calls then pass 0 to the server as the company id.
    Func<int> company = () => auth.CompanyId ?? 0;
    return new[] {
      new EntityDef {
        // Each entry sets only the operations it offers, and the rest stay null. For example,
        // company-edit has no create or delete, and financial-year-create has no delete.
        Key = "company-edit",
        CreateList = async (s, p, n) => J.Page(await org.GetCompaniesAsync(s, p, n)),
        ViewOne = async id => J.One(await org.GetCompanyAsync(id)),
        UpdateOne = async (id, o) => J.One(await org.UpdateCompanyAsync(id, J.To<UpdateCompanyRequest>(o)))
      },
      new EntityDef {
        Key = "company-domains",
        Company = company,
        ScopedList = async cid => Ls(await org.GetCompanyDomainsAsync(cid)),
        ScopedCreate = async (cid, o) => J.One(await org.CreateCompanyDomainAsync(cid, J.To<CreateCompanyDomainRequest>(o))),
        ScopedDelete = async (cid, id) => Gone<object>(await org.DeleteCompanyDomainAsync(id)),
        ScopedPrimary = async (cid, id) => J.One(await org.SetPrimaryCompanyDomainAsync(id)),
        ScopedEnable = async (cid, id) => J.One(await org.EnableCompanyDomainAsync(id)),
        ScopedDisable = async (cid, id) => J.One(await org.DisableCompanyDomainAsync(id))
      },
      new EntityDef {
        Key = "branch-edit",
        Company = company,
        ScopedList = async cid => Pg(await org.GetBranchesAsync(cid, null, 1, 20)),
        ScopedView = async (cid, id) => J.One(await org.GetBranchAsync(id)),
        ScopedCreate = async (cid, o) => J.One(await org.CreateBranchAsync(cid, J.To<CreateCompanyBranchRequest>(o))),
        ScopedUpdate = async (cid, id, o) => J.One(await org.UpdateBranchAsync(id, J.To<UpdateCompanyBranchRequest>(o))),
        ScopedDelete = async (cid, id) => Gone<object>(await org.DeleteBranchAsync(id))
      },
      new EntityDef {
        Key = "financial-year-create",
        Company = company,
        ScopedList = async cid => Ls(await org.GetFinancialYearsAsync(cid)),
        ScopedView = async (cid, id) => J.One(await org.GetFinancialYearAsync(id)),
        ScopedCreate = async (cid, o) => J.One(await org.CreateFinancialYearAsync(cid, J.To<CreateFinancialYearRequest>(o))),
        ScopedUpdate = async (cid, id, o) => J.One(await org.UpdateFinancialYearAsync(id, J.To<UpdateFinancialYearRequest>(o)))
      },
      new EntityDef {
        Key = "cash-account-edit",
        CreateList = (s, p, n) => Task.FromResult(new PageData<JsonElement>(new(), null)),
        ViewOne = async id => J.One(await banking.GetCashAccountAsync(id)),
        UpdateOne = async (id, o) => J.One(await banking.UpdateCashAccountAsync(id, J.To<UpdateCashAccountRequest>(o))),
        DeleteOne = async id => Gone<object>(await banking.DeleteCashAccountAsync(id))
      },
      new EntityDef {
        Key = "bank-transaction-edit",
        CreateList = async (s, p, n) => J.Page(await banking.GetBankTransactionsAsync(s, p, n)),
        ViewOne = async id => J.One(await banking.GetBankTransactionAsync(id)),
        CreateOne = async o => J.One(await banking.CreateBankTransactionAsync(J.To<CreateBankTransactionRequest>(o))),
        UpdateOne = async (id, o) => J.One(await banking.UpdateBankTransactionAsync(id, J.To<UpdateBankTransactionRequest>(o))),
        DeleteOne = async id => Gone<object>(await banking.DeleteBankTransactionAsync(id))
      },
      new EntityDef {
        Key = "fund-transfer-edit",
        CreateList = async (s, p, n) => J.Page(await banking.GetFundTransfersAsync(s, p, n)),
        ViewOne = async id => J.One(await banking.GetFundTransferAsync(id)),
        CreateOne = async o => J.One(await banking.CreateFundTransferAsync(J.To<CreateFundTransferRequest>(o))),
        UpdateOne = async (id, o) => J.One(await banking.UpdateFundTransferAsync(id, J.To<UpdateFundTransferRequest>(o))),
        DeleteOne = async id => Gone<object>(await banking.DeleteFundTransferAsync(id))
      }
    };
  }
}
