/*
 * Provides two parts of EntityRegistry: RowText builds display strings for valuation and employee
 * rows from a JsonElement, and CatalogApi maps catalog operations onto typed HTTP service calls.
 * Each CatalogApi method passes any incoming JsonObject body through J.To with a typed request
 * DTO, awaits exactly one call on one of its service fields, and returns JsonElement data.
 * Searchable lists return PageData, while single items, per-product or per-collection child lists
 * and deletions return ApiResult. Child resources take the parent product or collection id first
 * and the item id second. The only state is the service fields, and each must be assigned before
 * any method that uses it runs.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using M = GalvoTro.Accounting.Model.DTOs;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed partial class EntityRegistry
{
    private sealed partial class RowText
    {
        /// <summary>
        /// The three parts are joined in a fixed order: warehouse name, then the snapshot date
        /// formatted by Fmt.Date, then the valuation method.
        /// </summary>
        internal static string ValuationSubtitle(JsonElement e) =>
            Join(new[] { J.Str(e, "warehouseName"), Fmt.Date(J.Date(e, "snapshotDate")), J.Str(e, "valuationMethod") });

        /// <summary>
        /// The total is read from "totalValue" as a decimal and formatted with Fmt.Money, with true
        /// passed as its second argument.
        /// </summary>
        internal static string ValuationTotal(JsonElement e) =>
            Fmt.Money(J.Dec(e, "totalValue"), true);

        /// <summary>
        /// Reads "employeeName" and passes an em dash as an extra third argument to J.Str.
        /// </summary>
        internal static string EmployeeTitle(JsonElement e) =>
            J.Str(e, "employeeName", "—");

        /// <summary>
        /// Joins the employee code and the designation in that order.
        /// </summary>
        internal static string EmployeeSubtitle(JsonElement e) =>
            Join(new[] { J.Str(e, "employeeCode"), J.Str(e, "designation") });
    }

    private sealed partial class CatalogApi
    {
        /// <summary>
        /// Serves category list, create and delete, the UOM list, warehouse list, get, create and
        /// delete, and all product variant calls.
        /// </summary>
        public ICommercialHttpService commercial;
        /// <summary>
        /// Serves the single-item category get and update, the UOM get and the warehouse update,
        /// while their other operations go through commercial.
        /// </summary>
        public IExtraMastersService extra;
        public IBrandHttpService brands;
        public IProductAttributeHttpService attributes;
        public IStoreCollectionHttpService collections;
        /// <summary>
        /// Serves the product's prices, tax mappings, warehouse settings and opening balances,
        /// whose list calls go through Pg rather than Ls.
        /// </summary>
        public IProductHttpService productSvc;
        /// <summary>
        /// Serves product images and the document list.
        /// </summary>
        public IProductMediaHttpService media;
        public IInventoryHttpService inv;

        // Categories
        internal async Task<PageData<JsonElement>> ListCategoriesAsync(string search, int page, int pageSize) =>
            J.Page<M.Commercial.CategoryListItem>(await commercial.GetCategoriesAsync(search, page, pageSize, default));

        /// <summary>
        /// This read goes through extra, not commercial, so category list and single-item reads can
        /// come from different services.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> GetCategoryAsync(int id) =>
            J.One<M.Commercial.CategoryResponse>(await extra.GetCategoryAsync(id, default));

        /// <summary>
        /// The caller's JsonObject must carry the fields of CreateCategoryRequest, because only
        /// what J.To yields for that type is sent.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> CreateCategoryAsync(JsonObject body) =>
            J.One<M.Commercial.CategoryResponse>(await commercial.CreateCategoryAsync(J.To<M.Commercial.CreateCategoryRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> UpdateCategoryAsync(int id, JsonObject body) =>
            J.One<M.Commercial.CategoryResponse>(await extra.UpdateCategoryAsync(id, J.To<M.Commercial.UpdateCategoryRequest>(body), default));

        /// <summary>
        /// The delete result goes through Gone, so deletions return the same
        /// ApiResult&lt;JsonElement&gt; shape as the single-item calls, and callers can handle both
        /// alike.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> DeleteCategoryAsync(int id) =>
            Gone<object>(await commercial.DeleteCategoryAsync(id, default));

        // Units of measure
        internal async Task<PageData<JsonElement>> ListUomsAsync(string search, int page, int pageSize) =>
            J.Page<M.Commercial.UnitOfMeasureListItem>(await commercial.GetUomsAsync(search, page, pageSize, default));

        /// <summary>
        /// The UOM section has only a list and a get, so units of measure cannot be created,
        /// updated or deleted through this class.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> GetUomAsync(int id) =>
            J.One<M.Commercial.UnitOfMeasureResponse>(await extra.GetUomAsync(id, default));

        // Warehouses
        internal async Task<PageData<JsonElement>> ListWarehousesAsync(string search, int page, int pageSize) =>
            J.Page<M.Commercial.WarehouseListItem>(await commercial.GetWarehousesAsync(search, page, pageSize, default));

        internal async Task<ApiResult<JsonElement>> GetWarehouseAsync(int id) =>
            J.One<M.Commercial.WarehouseResponse>(await commercial.GetWarehouseAsync(id, default));

        internal async Task<ApiResult<JsonElement>> CreateWarehouseAsync(JsonObject body) =>
            J.One<M.Commercial.WarehouseResponse>(await commercial.CreateWarehouseAsync(J.To<M.Commercial.CreateWarehouseRequest>(body), default));

        /// <summary>
        /// Warehouse updates go through extra, while warehouse create, get and delete go through
        /// commercial.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> UpdateWarehouseAsync(int id, JsonObject body) =>
            J.One<M.Commercial.WarehouseResponse>(await extra.UpdateWarehouseAsync(id, J.To<M.Commercial.UpdateWarehouseRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeleteWarehouseAsync(int id) =>
            Gone<object>(await commercial.DeleteWarehouseAsync(id, default));

        // Brands
        internal async Task<PageData<JsonElement>> ListBrandsAsync(string search, int page, int pageSize) =>
            J.Page<M.Store.BrandListItem>(await brands.GetBrandsAsync(search, page, pageSize, default));

        internal async Task<ApiResult<JsonElement>> GetBrandAsync(int id) =>
            J.One<M.Store.BrandResponse>(await brands.GetBrandAsync(id, default));

        internal async Task<ApiResult<JsonElement>> CreateBrandAsync(JsonObject body) =>
            J.One<M.Store.BrandResponse>(await brands.CreateBrandAsync(J.To<M.Store.CreateBrandRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> UpdateBrandAsync(int id, JsonObject body) =>
            J.One<M.Store.BrandResponse>(await brands.UpdateBrandAsync(id, J.To<M.Store.UpdateBrandRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeleteBrandAsync(int id) =>
            Gone<object>(await brands.DeleteBrandAsync(id, default));

        // Product attributes
        internal async Task<PageData<JsonElement>> ListAttributesAsync(string search, int page, int pageSize) =>
            J.Page<M.Store.ProductAttributeListItem>(await attributes.GetAttributesAsync(search, null, page, pageSize, default));

        internal async Task<ApiResult<JsonElement>> GetAttributeAsync(int id) =>
            J.One<M.Store.ProductAttributeResponse>(await attributes.GetAttributeAsync(id, default));

        internal async Task<ApiResult<JsonElement>> CreateAttributeAsync(JsonObject body) =>
            J.One<M.Store.ProductAttributeResponse>(await attributes.CreateAttributeAsync(J.To<M.Store.CreateProductAttributeRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> UpdateAttributeAsync(int id, JsonObject body) =>
            J.One<M.Store.ProductAttributeResponse>(await attributes.UpdateAttributeAsync(id, J.To<M.Store.UpdateProductAttributeRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeleteAttributeAsync(int id) =>
            Gone<object>(await attributes.DeleteAttributeAsync(id, default));

        // Store collections
        internal async Task<PageData<JsonElement>> ListCollectionsAsync(string search, int page, int pageSize) =>
            J.Page<M.Store.StoreCollectionListItem>(await collections.GetCollectionsAsync(search, page, pageSize, default));

        internal async Task<ApiResult<JsonElement>> GetCollectionAsync(int id) =>
            J.One<M.Store.StoreCollectionResponse>(await collections.GetCollectionAsync(id, default));

        internal async Task<ApiResult<JsonElement>> CreateCollectionAsync(JsonObject body) =>
            J.One<M.Store.StoreCollectionResponse>(await collections.CreateCollectionAsync(J.To<M.Store.CreateStoreCollectionRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> UpdateCollectionAsync(int id, JsonObject body) =>
            J.One<M.Store.StoreCollectionResponse>(await collections.UpdateCollectionAsync(id, J.To<M.Store.UpdateStoreCollectionRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeleteCollectionAsync(int id) =>
            Gone<object>(await collections.DeleteCollectionAsync(id, default));

        /// <summary>
        /// Collection items come back as one list per collection id through Ls, not as a searchable
        /// page, so there is no search or paging here.
        /// </summary>
        internal async Task<ApiResult<List<JsonElement>>> ListCollectionItemsAsync(int collectionId) =>
            Ls<M.Store.StoreCollectionItemResponse>(await collections.GetItemsAsync(collectionId, default));

        internal async Task<ApiResult<JsonElement>> AddCollectionItemAsync(int collectionId, JsonObject body) =>
            J.One<M.Store.StoreCollectionItemResponse>(await collections.AddItemAsync(collectionId, J.To<M.Store.AddStoreCollectionItemRequest>(body), default));

        /// <summary>
        /// Both the collection id and the item id are passed on, so an item is removed only from
        /// the collection it is addressed under.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> RemoveCollectionItemAsync(int collectionId, int id) =>
            Gone<object>(await collections.RemoveItemAsync(collectionId, id, default));

        // Product variants
        internal async Task<ApiResult<List<JsonElement>>> ListVariantsAsync(int productId) =>
            Ls<M.Commercial.ProductVariantResponse>(await commercial.GetProductVariantsAsync(productId, default));

        /// <summary>
        /// The body is changed in place before it is sent, so the caller's JsonObject still holds
        /// the new productId after the call returns.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> CreateVariantAsync(int productId, JsonObject body)
        {
            // The route's productId overwrites any productId already in the body. For example,
            // productId 7 with a body holding productId 3 sends 7. It is written before J.To runs
            // so that the request DTO picks it up.
            body["productId"] = productId;
            return J.One<M.Commercial.ProductVariantResponse>(await commercial.CreateProductVariantAsync(J.To<M.Commercial.CreateProductVariantRequest>(body), default));
        }

        /// <summary>
        /// The item id goes to the service as its own argument, and productId is written into the
        /// body first, as in CreateVariantAsync.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> UpdateVariantAsync(int productId, int id, JsonObject body)
        {
            body["productId"] = productId;
            return J.One<M.Commercial.ProductVariantResponse>(await commercial.UpdateProductVariantAsync(id, J.To<M.Commercial.UpdateProductVariantRequest>(body), default));
        }

        /// <summary>
        /// Only id is passed to the service, and productId is accepted but not forwarded.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> DeleteVariantAsync(int productId, int id) =>
            Gone<object>(await commercial.DeleteProductVariantAsync(id, default));

        // Product prices
        internal async Task<ApiResult<List<JsonElement>>> ListPricesAsync(int productId) =>
            Pg<M.Product.ProductPriceListItem>(await productSvc.GetProductPricesAsync(productId, null, 1, 100, default));

        /// <summary>
        /// Prices have list, create and delete methods here but no update method.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> CreatePriceAsync(int productId, JsonObject body) =>
            J.One<M.Product.ProductPriceResponse>(await productSvc.CreateProductPriceAsync(productId, J.To<M.Product.CreateProductPriceRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeletePriceAsync(int productId, int id) =>
            Gone<object>(await productSvc.DeleteProductPriceAsync(productId, id, default));

        // Tax mappings
        internal async Task<ApiResult<List<JsonElement>>> ListTaxMappingsAsync(int productId) =>
            Pg<M.Product.ProductTaxMappingListItem>(await productSvc.GetTaxMappingsAsync(productId, default));

        /// <summary>
        /// Tax mappings, like warehouse settings, are addressed by productId plus the mapping id on
        /// update and delete, and both ids are forwarded.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> CreateTaxMappingAsync(int productId, JsonObject body) =>
            J.One<M.Product.ProductTaxMappingResponse>(await productSvc.CreateTaxMappingAsync(productId, J.To<M.Product.CreateProductTaxMappingRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> UpdateTaxMappingAsync(int productId, int id, JsonObject body) =>
            J.One<M.Product.ProductTaxMappingResponse>(await productSvc.UpdateTaxMappingAsync(productId, id, J.To<M.Product.UpdateProductTaxMappingRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeleteTaxMappingAsync(int productId, int id) =>
            Gone<object>(await productSvc.DeleteTaxMappingAsync(productId, id, default));

        // Warehouse settings
        internal async Task<ApiResult<List<JsonElement>>> ListWarehouseSettingsAsync(int productId) =>
            Pg<M.Product.ProductWarehouseSettingListItem>(await productSvc.GetWarehouseSettingsAsync(productId, default));

        internal async Task<ApiResult<JsonElement>> CreateWarehouseSettingAsync(int productId, JsonObject body) =>
            J.One<M.Product.ProductWarehouseSettingResponse>(await productSvc.CreateWarehouseSettingAsync(productId, J.To<M.Product.CreateProductWarehouseSettingRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> UpdateWarehouseSettingAsync(int productId, int id, JsonObject body) =>
            J.One<M.Product.ProductWarehouseSettingResponse>(await productSvc.UpdateWarehouseSettingAsync(productId, id, J.To<M.Product.UpdateProductWarehouseSettingRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeleteWarehouseSettingAsync(int productId, int id) =>
            Gone<object>(await productSvc.DeleteWarehouseSettingAsync(productId, id, default));

        // Opening balances
        internal async Task<ApiResult<List<JsonElement>>> ListOpeningBalancesAsync(int productId) =>
            Pg<M.Product.ProductOpeningBalanceListItem>(await productSvc.GetOpeningBalancesAsync(productId, default));

        /// <summary>
        /// FixOpening runs on the caller's body before conversion, so whatever it changes is both
        /// sent and left in the caller's JsonObject.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> CreateOpeningBalanceAsync(int productId, JsonObject body)
        {
            // This must come before J.To, because the request DTO is built from the body as it
            // stands at that moment.
            FixOpening(body);
            return J.One<M.Product.ProductOpeningBalanceResponse>(await productSvc.CreateOpeningBalanceAsync(productId, J.To<M.Product.CreateProductOpeningBalanceRequest>(body), default));
        }

        internal async Task<ApiResult<JsonElement>> DeleteOpeningBalanceAsync(int productId, int id) =>
            Gone<object>(await productSvc.DeleteOpeningBalanceAsync(productId, id, default));

        // Attribute values
        internal async Task<ApiResult<List<JsonElement>>> ListAttributeValuesAsync(int productId) =>
            Ls<M.Store.ProductAttributeValueResponse>(await attributes.GetProductValuesAsync(productId, default));

        /// <summary>
        /// Attribute values are set rather than created, through SetProductValueAsync with a
        /// SetProductAttributeValueRequest.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> SetAttributeValueAsync(int productId, JsonObject body) =>
            J.One<M.Store.ProductAttributeValueResponse>(await attributes.SetProductValueAsync(productId, J.To<M.Store.SetProductAttributeValueRequest>(body), default));

        /// <summary>
        /// Makes the same SetProductValueAsync call as SetAttributeValueAsync. The id argument is
        /// not forwarded, so the value is identified only by productId and the contents of the
        /// body.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> UpdateAttributeValueAsync(int productId, int id, JsonObject body) =>
            J.One<M.Store.ProductAttributeValueResponse>(await attributes.SetProductValueAsync(productId, J.To<M.Store.SetProductAttributeValueRequest>(body), default));

        /// <summary>
        /// Unlike the update, the delete forwards both productId and the value id.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> DeleteAttributeValueAsync(int productId, int id) =>
            Gone<object>(await attributes.DeleteProductValueAsync(productId, id, default));

        // Images
        internal async Task<ApiResult<List<JsonElement>>> ListImagesAsync(int productId) =>
            Ls<M.Store.ProductImageResponse>(await media.GetImagesAsync(productId, default));

        /// <summary>
        /// Images are created from a JSON body converted to CreateProductImageRequest, and update
        /// and delete forward both the product id and the image id.
        /// </summary>
        internal async Task<ApiResult<JsonElement>> CreateImageAsync(int productId, JsonObject body) =>
            J.One<M.Store.ProductImageResponse>(await media.CreateImageAsync(productId, J.To<M.Store.CreateProductImageRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> UpdateImageAsync(int productId, int id, JsonObject body) =>
            J.One<M.Store.ProductImageResponse>(await media.UpdateImageAsync(productId, id, J.To<M.Store.UpdateProductImageRequest>(body), default));

        internal async Task<ApiResult<JsonElement>> DeleteImageAsync(int productId, int id) =>
            Gone<object>(await media.DeleteImageAsync(productId, id, default));

        // Documents
        internal async Task<ApiResult<List<JsonElement>>> ListDocumentsAsync(int productId) =>
            Ls<M.Store.ProductDocumentResponse>(await media.GetDocumentsAsync(productId, default));
    }
}
