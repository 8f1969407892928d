/*
 * Registers the product and inventory screens of the business app by adding one EntityDef per kind
 * of record and extending an existing product definition with sub-sections. Each definition pairs
 * display lambdas for list rows, a form field list and async delegates that call one of the
 * injected HTTP services when the UI invokes them. The services are captured by these lambdas, so
 * no network call happens during registration. The "product" entry must already be registered
 * before this runs, because its Sections list is looked up with Find and changed in place.
 * Read-only kinds turn off operations with the Can flags, and their Create delegates return a
 * message without calling any service.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Model.DTOs.Commercial;
using GalvoTro.Accounting.Model.DTOs.Inventory;
using GalvoTro.Accounting.Model.DTOs.Product;
using GalvoTro.Accounting.Model.DTOs.Store;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed partial class EntityRegistry
{
    /// <summary>
    /// Builds every definition here in a fixed order and hands each to Add, except the product
    /// sections, which are appended to the list returned by Find("product").Sections. The eight
    /// parameters are the only way the delegates reach the server: list delegates take search, page
    /// and page-size arguments (s, p, n), single-record delegates take an id, and create and update
    /// delegates take the form values as o. Some kinds use two services at once; for example,
    /// category and warehouse list and create through commercial but update through extra. Calling
    /// the method a second time would append the product sections again, because AddRange does not
    /// check for existing keys.
    /// </summary>
    private void RegisterProductManagement(
        ICommercialHttpService commercial, IExtraMastersService extra, IBrandHttpService brands,
        IProductAttributeHttpService attributes, IProductMediaHttpService media, IProductHttpService productSvc,
        IStoreCollectionHttpService collections, IInventoryHttpService inv)
    {
        // ---- Category ----------------------------------------------------
        Add(new EntityDef
        {
            Key = "category", Title = "Category", Plural = "Categories", Icon = "layers", Color = "c4",
            ItemTitle = e => J.Str(e, "categoryName", "—"),
            ItemSub = e => Join(J.Str(e, "categoryCode"), J.Has(e, "parentCategoryName") ? "under " + J.Str(e, "parentCategoryName") : null),
            DetailFields = new List<string> { "categoryCode", "categoryName", "parentCategoryName", "description", "sortOrder", "isActive" },
            Fields = new List<FieldDef>
            {
                new("categoryCode", "Category code", type: FieldType.Text, required: true, group: "Category", isCode: true),
                new("categoryName", "Category name", type: FieldType.Text, required: true),
                new("parentCategoryId", "Parent category", type: FieldType.Lookup, lookup: LookupKind.Category, pick: "parentCategoryName"),
                new("description", "Description", type: FieldType.Multiline),
                new("sortOrder", "Sort order", type: FieldType.Int, value: 0),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await commercial.GetCategoriesAsync(s, p, n)),
            Get = async id => J.One(await extra.GetCategoryAsync(id)),
            Create = async o => J.One(await commercial.CreateCategoryAsync(J.To<CreateCategoryRequest>(o))),
            Update = async (id, o) => J.One(await extra.UpdateCategoryAsync(id, J.To<UpdateCategoryRequest>(o))),
            Delete = async id => Gone(await commercial.DeleteCategoryAsync(id)),
        });

        // ---- Unit of measure (reference data; managed by the admin) ------
        Add(new EntityDef
        {
            Key = "uom", Title = "Unit of Measure", Plural = "Units of Measure", Icon = "tag", Color = "c6",
            CanCreate = false, CanEdit = false, CanDelete = false,
            ItemTitle = e => J.Str(e, "uomName", "—"),
            ItemSub = e => Join(J.Str(e, "uomCode"), J.Str(e, "uomCategory")),
            DetailFields = new List<string> { "uomCode", "uomName", "uomCategory", "decimalPlaces", "isActive" },
            Fields = new List<FieldDef>
            {
                new("uomCode", "Code", type: FieldType.Text, required: true, group: "Unit", isCode: true),
                new("uomName", "Name", type: FieldType.Text, required: true),
                new("uomCategory", "Category", type: FieldType.Text, placeholder: "e.g. Weight, Length, Count"),
                new("decimalPlaces", "Decimal places", type: FieldType.Int, value: 0),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await commercial.GetUomsAsync(s, p, n)),
            Get = async id => J.One(await extra.GetUomAsync(id)),
            Create = _ => Task.FromResult(new ApiResult<JsonElement> { Success = false, Message = "Units are managed by the administrator." }),
        });

        // ---- Warehouse ---------------------------------------------------
        Add(new EntityDef
        {
            Key = "warehouse", Title = "Warehouse", Plural = "Warehouses", Icon = "building", Color = "c3",
            ItemTitle = e => J.Str(e, "warehouseName", "—"),
            ItemSub = e => Join(J.Str(e, "warehouseCode"), J.Str(e, "city")),
            ItemBadge = e => J.Bool(e, "isDefault") ? "Default" : null,
            DetailFields = new List<string> { "warehouseCode", "warehouseName", "branchName", "addressLine1", "city", "stateName", "pinCode", "contactPerson", "phone", "isDefault", "isActive" },
            Fields = new List<FieldDef>
            {
                new("warehouseCode", "Warehouse code", type: FieldType.Text, required: true, group: "Warehouse", isCode: true),
                new("warehouseName", "Warehouse name", type: FieldType.Text, required: true),
                new("isDefault", "Default warehouse", type: FieldType.Toggle),
                new("addressLine1", "Address", type: FieldType.Text, group: "Location"),
                new("city", "City", type: FieldType.Text),
                new("stateId", "State", type: FieldType.Lookup, lookup: LookupKind.State, pick: "stateName"),
                new("pinCode", "PIN code", type: FieldType.Text),
                new("contactPerson", "Contact person", type: FieldType.Text, group: "Contact"),
                new("phone", "Phone", type: FieldType.Phone),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await commercial.GetWarehousesAsync(s, p, n)),
            Get = async id => J.One(await commercial.GetWarehouseAsync(id)),
            Create = async o => J.One(await commercial.CreateWarehouseAsync(J.To<CreateWarehouseRequest>(o))),
            Update = async (id, o) => J.One(await extra.UpdateWarehouseAsync(id, J.To<UpdateWarehouseRequest>(o))),
            Delete = async id => Gone(await commercial.DeleteWarehouseAsync(id)),
        });

        // ---- Brand -------------------------------------------------------
        Add(new EntityDef
        {
            Key = "brand", Title = "Brand", Plural = "Brands", Icon = "tag", Color = "c5",
            ItemTitle = e => J.Str(e, "brandName", "—"),
            ItemSub = e => J.Str(e, "brandCode"),
            DetailFields = new List<string> { "brandCode", "brandName", "website", "description", "logoUrl", "isActive" },
            Fields = new List<FieldDef>
            {
                new("brandCode", "Brand code", type: FieldType.Text, required: true, group: "Brand", isCode: true),
                new("brandName", "Brand name", type: FieldType.Text, required: true),
                new("website", "Website", type: FieldType.Text),
                new("logoUrl", "Logo URL", type: FieldType.Text),
                new("description", "Description", type: FieldType.Multiline),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await brands.GetBrandsAsync(s, p, n)),
            Get = async id => J.One(await brands.GetBrandAsync(id)),
            Create = async o => J.One(await brands.CreateBrandAsync(J.To<CreateBrandRequest>(o))),
            Update = async (id, o) => J.One(await brands.UpdateBrandAsync(id, J.To<UpdateBrandRequest>(o))),
            Delete = async id => Gone(await brands.DeleteBrandAsync(id)),
        });

        // ---- Product attribute (the spec / variant-axis catalog) ---------
        Add(new EntityDef
        {
            Key = "attribute", Title = "Attribute", Plural = "Attributes", Icon = "settings", Color = "c1",
            ItemTitle = e => J.Str(e, "attributeName", "—"),
            ItemSub = e => Join(J.Str(e, "attributeCode"), J.Str(e, "groupName")),
            ItemBadge = e => J.Bool(e, "isVariantAxis") ? "Variant axis" : null,
            DetailFields = new List<string> { "attributeCode", "attributeName", "groupName", "dataType", "unitText", "isVariantAxis", "isFilterable", "sortOrder", "isActive" },
            Fields = new List<FieldDef>
            {
                new("attributeCode", "Attribute code", type: FieldType.Text, required: true, group: "Attribute", isCode: true),
                new("attributeName", "Attribute name", type: FieldType.Text, required: true),
                new("groupName", "Group", type: FieldType.Text, placeholder: "e.g. Technical, Dimensions"),
                new("dataType", "Data type", type: FieldType.Text, placeholder: "Text / Number / Boolean"),
                new("unitText", "Unit", type: FieldType.Text, placeholder: "e.g. kg, cm"),
                new("isVariantAxis", "Used to create variants", type: FieldType.Toggle),
                new("isFilterable", "Show as store filter", type: FieldType.Toggle),
                new("sortOrder", "Sort order", type: FieldType.Int, value: 0),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await attributes.GetAttributesAsync(s, null, p, n)),
            Get = async id => J.One(await attributes.GetAttributeAsync(id)),
            Create = async o => J.One(await attributes.CreateAttributeAsync(J.To<CreateProductAttributeRequest>(o))),
            Update = async (id, o) => J.One(await attributes.UpdateAttributeAsync(id, J.To<UpdateProductAttributeRequest>(o))),
            Delete = async id => Gone(await attributes.DeleteAttributeAsync(id)),
        });

        // ---- Store collection (curated product group on the storefront) --
        Add(new EntityDef
        {
            Key = "collection", Title = "Collection", Plural = "Collections", Icon = "grid", Color = "c4",
            ItemTitle = e => J.Str(e, "collectionName", "—"),
            ItemSub = e => Join(J.Str(e, "collectionCode"), $"{J.Int(e, "productCount") ?? 0} products"),
            DetailFields = new List<string> { "collectionCode", "collectionName", "slug", "description", "sortOrder", "isActive" },
            Fields = new List<FieldDef>
            {
                new("collectionCode", "Collection code", type: FieldType.Text, required: true, group: "Collection", isCode: true),
                new("collectionName", "Collection name", type: FieldType.Text, required: true),
                new("slug", "URL slug", type: FieldType.Text, hint: "Used in the store link"),
                new("imageUrl", "Image URL", type: FieldType.Text),
                new("description", "Description", type: FieldType.Multiline),
                new("sortOrder", "Sort order", type: FieldType.Int, value: 0),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await collections.GetCollectionsAsync(s, p, n)),
            Get = async id => J.One(await collections.GetCollectionAsync(id)),
            Create = async o => J.One(await collections.CreateCollectionAsync(J.To<CreateStoreCollectionRequest>(o))),
            Update = async (id, o) => J.One(await collections.UpdateCollectionAsync(id, J.To<UpdateStoreCollectionRequest>(o))),
            Delete = async id => Gone(await collections.DeleteCollectionAsync(id)),
            Sections = new List<SubDef>
            {
                new()
                {
                    // Lists, adds and removes the products inside one collection, keyed by the
                    // collection id (cid) that every delegate receives. The form sends only
                    // productId, chosen through a product lookup, and a sortOrder that defaults to
                    // 0. No Update delegate is set, so an item's sort order is fixed once it is
                    // added. Delete passes both the collection id and the item id to
                    // RemoveItemAsync. Rows are titled with productName, shown as "—" when it is
                    // missing, with productCode underneath. The list result goes through Ls, while
                    // the top-level collection list goes through J.Page.
                    Key = "items", Title = "Products in collection", Icon = "package",
                    Fields = new List<FieldDef>
                    {
                        new("productId", "Product", type: FieldType.Lookup, required: true, lookup: LookupKind.Product, pick: "productName"),
                        new("sortOrder", "Sort order", type: FieldType.Int, value: 0),
                    },
                    ItemTitle = e => J.Str(e, "productName", "—"),
                    ItemSub = e => J.Str(e, "productCode"),
                    List = async cid => Ls(await collections.GetItemsAsync(cid)),
                    Create = async (cid, o) => J.One(await collections.AddItemAsync(cid, J.To<AddStoreCollectionItemRequest>(o))),
                    Delete = async (cid, id) => Gone(await collections.RemoveItemAsync(cid, id)),
                },
            },
        });

        // ---- Product sub-sections (the full product card) ----------------
        var prod = Find("product").Sections;
        // Appends ten sections to the product card in this order: variants, pricing, tax mapping,
        // warehouse settings, opening balance, specifications, images, documents, online store
        // details and stock. Every section delegate receives the parent product id (pid) first.
        // The pricing list always asks for page 1 with a page size of 100 and passes null as the
        // second argument, so it shows at most the first 100 prices. Pricing and opening balance
        // have no Update delegate. The opening balance runs FixOpening on the form values before
        // they are converted to the request. The stock section has an empty field list and only a
        // List delegate.
        prod.AddRange(new[]
        {
            // Variants — a product built as variants (e.g. with RAM / Colour as variant axes)
            new SubDef
            {
                // Writes the parent product id into o["productId"] before each create and update.
                // The variant form has no productId field, so without this step the converted
                // request would not carry the product. Delete ignores pid and passes only the
                // variant id to DeleteProductVariantAsync. ItemTrail shows a leading "+" in front
                // of the formatted additionalPrice only when that property is present, and returns
                // null otherwise. ItemSub joins variantCode and sku. The specifications section
                // further down works differently: both its Create and Update call
                // SetProductValueAsync with the same request, and its Update ignores the row id.
                Key = "variants", Title = "Variants", Icon = "layers",
                Fields = new List<FieldDef>
                {
                    new("variantCode", "Variant code", type: FieldType.Text, required: true, group: "Variant", isCode: true),
                    new("variantName", "Variant name", type: FieldType.Text, required: true),
                    new("sku", "SKU", type: FieldType.Text),
                    new("barcode", "Barcode", type: FieldType.Text),
                    new("additionalPrice", "Additional price", type: FieldType.Money),
                    new("isPublishedToStore", "Show in online store", type: FieldType.Toggle),
                    new("storeSortOrder", "Store sort order", type: FieldType.Int, value: 0),
                    new("isActive", "Active", type: FieldType.Toggle, value: true),
                },
                ItemTitle = e => J.Str(e, "variantName", "—"),
                ItemSub = e => Join(J.Str(e, "variantCode"), J.Str(e, "sku")),
                ItemTrail = e => J.Has(e, "additionalPrice") ? "+" + Fmt.Money(J.Dec(e, "additionalPrice"), true) : null,
                List = async pid => Ls(await commercial.GetProductVariantsAsync(pid)),
                Create = async (pid, o) => { o["productId"] = pid; return J.One(await commercial.CreateProductVariantAsync(J.To<CreateProductVariantRequest>(o))); },
                Update = async (pid, id, o) => { o["productId"] = pid; return J.One(await commercial.UpdateProductVariantAsync(id, J.To<UpdateProductVariantRequest>(o))); },
                Delete = async (pid, id) => Gone(await commercial.DeleteProductVariantAsync(id)),
            },
            // Pricing — extra price lists on top of the master default
            new SubDef
            {
                Key = "prices", Title = "Pricing", Icon = "dollar",
                Fields = new List<FieldDef>
                {
                    new("priceListId", "Price list", type: FieldType.Lookup, lookup: LookupKind.PriceList, group: "Price", pick: null),
                    new("sellingPrice", "Selling price", type: FieldType.Money, required: true),
                    new("costPrice", "Cost price", type: FieldType.Money),
                    new("mrp", "MRP", type: FieldType.Money),
                    new("minSellingPrice", "Minimum selling price", type: FieldType.Money),
                    new("effectiveFrom", "Effective from", type: FieldType.Date),
                    new("effectiveTo", "Effective to", type: FieldType.Date),
                    new("isActive", "Active", type: FieldType.Toggle, value: true),
                },
                ItemTitle = e => Fmt.Money(J.Dec(e, "sellingPrice"), true),
                ItemSub = e => Join(J.Str(e, "priceListName") ?? "Default price", "Cost " + Fmt.Money(J.Dec(e, "costPrice"), true)),
                ItemTrail = e => J.Has(e, "mrp") ? "MRP " + Fmt.Money(J.Dec(e, "mrp"), true) : null,
                List = async pid => Pg(await productSvc.GetProductPricesAsync(pid, null, 1, 100)),
                Create = async (pid, o) => J.One(await productSvc.CreateProductPriceAsync(pid, J.To<CreateProductPriceRequest>(o))),
                Delete = async (pid, id) => Gone(await productSvc.DeleteProductPriceAsync(pid, id)),
            },
            // Tax mapping
            new SubDef
            {
                Key = "tax", Title = "Tax mapping", Icon = "percent",
                Fields = new List<FieldDef>
                {
                    new("taxCodeId", "Tax code", type: FieldType.Lookup, required: true, lookup: LookupKind.TaxCode, group: "Tax", pick: "taxCodeName"),
                    new("effectiveFrom", "Effective from", type: FieldType.Date),
                    new("effectiveTo", "Effective to", type: FieldType.Date),
                    new("isActive", "Active", type: FieldType.Toggle, value: true),
                },
                ItemTitle = e => J.Str(e, "taxCodeName", "—"),
                ItemSub = e => Join(J.Date(e, "effectiveFrom").HasValue ? "From " + Fmt.Date(J.Date(e, "effectiveFrom")) : null, J.Date(e, "effectiveTo").HasValue ? "To " + Fmt.Date(J.Date(e, "effectiveTo")) : null),
                List = async pid => Pg(await productSvc.GetTaxMappingsAsync(pid)),
                Create = async (pid, o) => J.One(await productSvc.CreateTaxMappingAsync(pid, J.To<CreateProductTaxMappingRequest>(o))),
                Update = async (pid, id, o) => J.One(await productSvc.UpdateTaxMappingAsync(pid, id, J.To<UpdateProductTaxMappingRequest>(o))),
                Delete = async (pid, id) => Gone(await productSvc.DeleteTaxMappingAsync(pid, id)),
            },
            // Warehouse settings — reorder / min / max per warehouse
            new SubDef
            {
                Key = "warehouses", Title = "Warehouse settings", Icon = "building",
                Fields = new List<FieldDef>
                {
                    new("warehouseId", "Warehouse", type: FieldType.Lookup, required: true, lookup: LookupKind.Warehouse, group: "Stock levels", pick: "warehouseName", isCode: true),
                    new("reorderLevel", "Reorder level", type: FieldType.Number),
                    new("minStockLevel", "Minimum stock", type: FieldType.Number),
                    new("maxStockLevel", "Maximum stock", type: FieldType.Number),
                    new("isActive", "Active", type: FieldType.Toggle, value: true),
                },
                ItemTitle = e => J.Str(e, "warehouseName", "—"),
                ItemSub = e => Join("Reorder " + Fmt.Num(J.Dec(e, "reorderLevel")), "Min " + Fmt.Num(J.Dec(e, "minStockLevel")), "Max " + Fmt.Num(J.Dec(e, "maxStockLevel"))),
                List = async pid => Pg(await productSvc.GetWarehouseSettingsAsync(pid)),
                Create = async (pid, o) => J.One(await productSvc.CreateWarehouseSettingAsync(pid, J.To<CreateProductWarehouseSettingRequest>(o))),
                Update = async (pid, id, o) => J.One(await productSvc.UpdateWarehouseSettingAsync(pid, id, J.To<UpdateProductWarehouseSettingRequest>(o))),
                Delete = async (pid, id) => Gone(await productSvc.DeleteWarehouseSettingAsync(pid, id)),
            },
            // Opening balance
            new SubDef
            {
                Key = "opening", Title = "Opening balance", Icon = "clipboard",
                Fields = new List<FieldDef>
                {
                    new("warehouseId", "Warehouse", type: FieldType.Lookup, required: true, lookup: LookupKind.Warehouse, group: "Opening stock", pick: null),
                    new("financialYearId", "Financial year", type: FieldType.Lookup, required: true, lookup: LookupKind.FinancialYear, pick: null),
                    new("openingQuantity", "Quantity", type: FieldType.Number, required: true),
                    new("openingRate", "Rate", type: FieldType.Money),
                    new("openingValue", "Value", type: FieldType.Money, hint: "Quantity × rate"),
                    new("isActive", "Active", type: FieldType.Toggle, value: true),
                },
                ItemTitle = e => Join(J.Str(e, "warehouseName"), J.Str(e, "financialYearName")),
                ItemSub = e => Fmt.Num(J.Dec(e, "openingQuantity")) + " × " + Fmt.Money(J.Dec(e, "openingRate"), true),
                ItemTrail = e => Fmt.Money(J.Dec(e, "openingValue"), true),
                List = async pid => Pg(await productSvc.GetOpeningBalancesAsync(pid)),
                Create = async (pid, o) => { FixOpening(o); return J.One(await productSvc.CreateOpeningBalanceAsync(pid, J.To<CreateProductOpeningBalanceRequest>(o))); },
                Delete = async (pid, id) => Gone(await productSvc.DeleteOpeningBalanceAsync(pid, id)),
            },
            // Specifications — values for the product's attributes
            new SubDef
            {
                Key = "specs", Title = "Specifications", Icon = "settings",
                Fields = new List<FieldDef>
                {
                    new("attributeId", "Attribute", type: FieldType.Lookup, required: true, lookup: LookupKind.Attribute, group: "Specification", pick: "attributeName", isCode: true),
                    new("valueText", "Value", type: FieldType.Text, required: true),
                    new("sortOrder", "Sort order", type: FieldType.Int, value: 0),
                },
                ItemTitle = e => J.Str(e, "attributeName", "—"),
                ItemSub = e => J.Str(e, "valueText"),
                List = async pid => Ls(await attributes.GetProductValuesAsync(pid)),
                Create = async (pid, o) => J.One(await attributes.SetProductValueAsync(pid, J.To<SetProductAttributeValueRequest>(o))),
                Update = async (pid, id, o) => J.One(await attributes.SetProductValueAsync(pid, J.To<SetProductAttributeValueRequest>(o))),
                Delete = async (pid, id) => Gone(await attributes.DeleteProductValueAsync(pid, id)),
            },
            // Images
            new SubDef
            {
                Key = "images", Title = "Images", Icon = "eye", UploadKind = "image",
                Fields = new List<FieldDef>
                {
                    new("url", "Image URL", type: FieldType.Text, required: true, group: "Image", hint: "Pick a photo below or paste a link"),
                    new("altText", "Alt text", type: FieldType.Text),
                    new("isPrimary", "Primary image", type: FieldType.Toggle),
                    new("sortOrder", "Sort order", type: FieldType.Int, value: 0),
                },
                ItemTitle = e => J.Str(e, "altText") is { Length: > 0 } a ? a : "Image",
                ItemSub = e => J.Str(e, "url"),
                ItemTrail = e => J.Bool(e, "isPrimary") ? "Primary" : null,
                List = async pid => Ls(await media.GetImagesAsync(pid)),
                Create = async (pid, o) => J.One(await media.CreateImageAsync(pid, J.To<CreateProductImageRequest>(o))),
                Update = async (pid, id, o) => J.One(await media.UpdateImageAsync(pid, id, J.To<UpdateProductImageRequest>(o))),
                Delete = async (pid, id) => Gone(await media.DeleteImageAsync(pid, id)),
            },
            // Documents
            new SubDef
            {
                Key = "documents", Title = "Documents", Icon = "file-text", UploadKind = "document",
                Fields = new List<FieldDef>
                {
                    new("documentTypeId", "Document type", type: FieldType.Lookup, required: true, lookup: LookupKind.DocumentType, group: "Document", pick: "documentTypeName"),
                    new("title", "Title", type: FieldType.Text, required: true),
                    new("url", "File URL", type: FieldType.Text, required: true, hint: "Pick a file below or paste a link"),
                    new("sortOrder", "Sort order", type: FieldType.Int, value: 0),
                },
                ItemTitle = e => J.Str(e, "title", "Document"),
                ItemSub = e => J.Str(e, "documentTypeName"),
                List = async pid => Ls(await media.GetDocumentsAsync(pid)),
                Create = async (pid, o) => J.One(await media.CreateDocumentAsync(pid, J.To<CreateProductDocumentRequest>(o))),
                Update = async (pid, id, o) => J.One(await media.UpdateDocumentAsync(pid, id, J.To<UpdateProductDocumentRequest>(o))),
                Delete = async (pid, id) => Gone(await media.DeleteDocumentAsync(pid, id)),
            },
            // Online store details — singular section: create or update
            new SubDef
            {
                Key = "store", Title = "Online store details", Icon = "globe", Single = true,
                Fields = new List<FieldDef>
                {
                    new("isPublishedToStore", "Publish to online store", type: FieldType.Toggle, group: "Storefront"),
                    new("brandId", "Brand", type: FieldType.Lookup, lookup: LookupKind.Brand, pick: "brandName"),
                    new("slug", "URL slug", type: FieldType.Text),
                    new("shortDescription", "Short description", type: FieldType.Multiline),
                    new("model", "Model", type: FieldType.Text),
                    new("warrantyPeriod", "Warranty", type: FieldType.Text),
                    new("metaTitle", "SEO title", type: FieldType.Text, group: "SEO"),
                    new("metaDescription", "SEO description", type: FieldType.Multiline),
                    new("storeSortOrder", "Store sort order", type: FieldType.Int, value: 0),
                },
                ItemTitle = e => J.Bool(e, "isPublishedToStore") ? "Published" : "Not published",
                ItemSub = e => Join(J.Str(e, "brandName"), J.Str(e, "slug")),
                List = async pid =>
                {
                    // Gets the single store-detail record for the product, because this section
                    // has Single = true. Create and Update both go to
                    // UpsertProductStoreDetailAsync, and Update ignores the id, so saving either
                    // creates the record or replaces it. The call returns one object rather than a
                    // list. The next line reshapes it into the list shape that List delegates
                    // return elsewhere in this method. ItemTitle reads "Published" or "Not
                    // published" from isPublishedToStore, and ItemSub joins brandName and slug.
                    var r = await productSvc.GetProductStoreDetailAsync(pid);
                    // Copies Success and Message from the service result unchanged, and only Data
                    // is reshaped. The list holds exactly one element, produced by J.ToEl, only
                    // when the call succeeded and Data is non-null. Every other outcome gives an
                    // empty list rather than null. For example, a successful call with no stored
                    // detail gives Success true and zero rows, while a failed call gives Success
                    // false, the server's Message and zero rows. This means code reading Data
                    // never has to handle null for this section.
                    return new ApiResult<List<JsonElement>> { Success = r.Success, Message = r.Message, Data = r.Success && r.Data != null ? new List<JsonElement> { J.ToEl(r.Data) } : new List<JsonElement>() };
                },
                Create = async (pid, o) => J.One(await productSvc.UpsertProductStoreDetailAsync(pid, J.To<UpsertProductStoreDetailRequest>(o))),
                Update = async (pid, id, o) => J.One(await productSvc.UpsertProductStoreDetailAsync(pid, J.To<UpsertProductStoreDetailRequest>(o))),
            },
            // Stock — live quantity held per warehouse (read-only view)
            new SubDef
            {
                Key = "stock", Title = "Stock by warehouse", Icon = "package",
                Fields = new List<FieldDef>(),
                ItemTitle = e => J.Str(e, "warehouseName", "—"),
                ItemSub = e => "Reserved " + Fmt.Num(J.Dec(e, "reservedQuantity")),
                ItemTrail = e => Fmt.Num(J.Dec(e, "currentQuantity")),
                List = async pid => Ls(await inv.GetStockBalancesByProductAsync(pid)),
            },
        });

        // ---- Stock balance -------------------------------------------------
        Add(new EntityDef
        {
            Key = "stock-balance", Title = "Stock Balance", Plural = "Stock Balances",
            Icon = "package", Color = "c6", CanDelete = false,
            ItemTitle = e => J.Str(e, "productName", "—"),
            ItemSub = e => J.Str(e, "warehouseName"),
            ItemTrail = e => Fmt.Num(J.Dec(e, "currentQuantity")),
            DetailFields = new List<string> { "productName", "warehouseName", "currentQuantity", "reservedQuantity", "availableQuantity" },
            Fields = new List<FieldDef>
            {
                new("productId", "Product", type: FieldType.Lookup, required: true, lookup: LookupKind.Product, group: "Stock", pick: "productName", isCode: true),
                new("warehouseId", "Warehouse", type: FieldType.Lookup, required: true, lookup: LookupKind.Warehouse, pick: "warehouseName", isCode: true),
                new("currentQuantity", "Current quantity", type: FieldType.Number, required: true),
                new("reservedQuantity", "Reserved quantity", type: FieldType.Number, value: 0),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await inv.GetStockBalancesAsync(s, p, n)),
            Get = async id => J.One(await inv.GetStockBalanceAsync(id)),
            Create = async o => J.One(await inv.CreateStockBalanceAsync(J.To<CreateStockBalanceRequest>(o))),
            Update = async (id, o) => J.One(await inv.UpdateStockBalanceAsync(id, J.To<UpdateStockBalanceRequest>(o))),
        });

        // ---- Stock transaction (ledger) ------------------------------------
        Add(new EntityDef
        {
            Key = "stock-transaction", Title = "Stock Transaction", Plural = "Stock Transactions",
            Icon = "repeat", Color = "c4", CanCreate = false, CanEdit = false, CanDelete = false,
            ItemTitle = e => Join(J.Str(e, "transactionType"), J.Str(e, "productName")),
            ItemSub = e => Join(J.Str(e, "warehouseName"), Fmt.Date(J.Date(e, "transactionDate")), J.Str(e, "referenceDocumentNo")),
            ItemTrail = e => Fmt.Num(J.Dec(e, "quantity")),
            DetailFields = new List<string> { "productName", "warehouseName", "transactionType", "transactionDate", "referenceDocumentNo", "quantity", "rate", "amount" },
            Fields = new List<FieldDef>(), // read-only ledger fed by posted documents
            List = async (s, p, n) => J.Page(await inv.GetStockTransactionsAsync(s, p, n)),
            Get = async id => J.One(await inv.GetStockTransactionAsync(id)),
            Create = _ => Task.FromResult(Ro("Stock transactions are posted automatically from source documents.")),
        });

        // ---- Stock adjustment ----------------------------------------------
        Add(new EntityDef
        {
            Key = "stock-adjustment", Title = "Stock Adjustment", Plural = "Stock Adjustments",
            Icon = "clipboard", Color = "c3",
            ItemTitle = e => Join(J.Str(e, "documentNo"), J.Str(e, "productName")),
            ItemSub = e => Join(J.Str(e, "warehouseName"), J.Str(e, "adjustmentType"), Fmt.Date(J.Date(e, "documentDate"))),
            ItemTrail = e => Fmt.Num(J.Dec(e, "quantity")),
            ItemBadge = e => J.Str(e, "documentStatus"),
            DetailFields = new List<string> { "documentNo", "documentDate", "productName", "warehouseName", "adjustmentType", "quantity", "rate", "amount", "reason", "documentStatus", "approvedBy", "postedBy", "remarks" },
            Fields = new List<FieldDef>
            {
                new("documentNo", "Document no.", type: FieldType.Text, required: true, group: "Adjustment", isCode: true),
                new("documentDate", "Date", type: FieldType.Date, required: true),
                new("productId", "Product", type: FieldType.Lookup, required: true, lookup: LookupKind.Product, pick: "productName"),
                new("warehouseId", "Warehouse", type: FieldType.Lookup, required: true, lookup: LookupKind.Warehouse, pick: "warehouseName"),
                new("adjustmentType", "Type", type: FieldType.Text, required: true, placeholder: "Increase / Decrease"),
                new("quantity", "Quantity", type: FieldType.Number, required: true),
                new("rate", "Rate", type: FieldType.Money),
                new("amount", "Amount", type: FieldType.Money),
                new("reason", "Reason", type: FieldType.Multiline),
                new("remarks", "Remarks", type: FieldType.Multiline),
                new("documentStatus", "Status", type: FieldType.Select, value: "Draft", options: new[] { "Draft" }),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await inv.GetStockAdjustmentsAsync(s, p, n)),
            Get = async id => J.One(await inv.GetStockAdjustmentAsync(id)),
            Create = async o => J.One(await inv.CreateStockAdjustmentAsync(J.To<CreateStockAdjustmentRequest>(o))),
            Update = async (id, o) => J.One(await inv.UpdateStockAdjustmentAsync(id, J.To<UpdateStockAdjustmentRequest>(o))),
            Delete = async id => Gone(await inv.DeleteStockAdjustmentAsync(id)),
            Actions = new List<EntityAction>
            {
                new()
                {
                    // Decides which actions appear on a stock adjustment from its documentStatus
                    // string alone. Approve shows only when the status equals "Draft", ignoring
                    // case. A null status never equals "Draft", so Approve stays hidden. Post
                    // shows whenever the status does not contain "Posted", ignoring case, and a
                    // null status is treated as "" so Post shows. For example, "Draft" shows both
                    // actions, "Approved" shows only Post, and "POSTED" shows neither. Only Post
                    // asks for confirmation through ConfirmText before Run calls
                    // PostStockAdjustmentAsync with the row id. The form's status select offers
                    // only "Draft".
                    Label = "Approve", Icon = "check-circle", Style = "ok", SuccessText = "Adjustment approved",
                    Visible = e => string.Equals(J.Str(e, "documentStatus"), "Draft", StringComparison.OrdinalIgnoreCase),
                    Run = async id => J.One(await inv.ApproveStockAdjustmentAsync(id)),
                },
                new()
                {
                    Label = "Post to stock", Icon = "package", Style = "primary", ConfirmText = "Post this adjustment to stock?", SuccessText = "Posted to stock",
                    Visible = e => !(J.Str(e, "documentStatus") ?? "").Contains("Posted", StringComparison.OrdinalIgnoreCase),
                    Run = async id => J.One(await inv.PostStockAdjustmentAsync(id)),
                },
            },
        });

        // ---- Material issue ------------------------------------------------
        Add(new EntityDef
        {
            Key = "material-issue", Title = "Material Issue", Plural = "Material Issues",
            Icon = "truck", Color = "c5", CanCreate = false, CanEdit = false,
            ItemTitle = e => Join(J.Str(e, "documentNo"), J.Str(e, "purpose")),
            ItemSub = e => Join(J.Str(e, "warehouseName"), J.Str(e, "employeeName"), Fmt.Date(J.Date(e, "documentDate"))),
            ItemTrail = e => Fmt.Money(J.Dec(e, "totalAmount"), true),
            ItemBadge = e => J.Str(e, "documentStatus"),
            DetailFields = new List<string> { "documentNo", "documentDate", "warehouseName", "costCenterName", "employeeName", "purpose", "documentStatus", "approvedBy", "postedBy", "voucherNo", "remarks" },
            Fields = new List<FieldDef>(), // line-based; lines managed via the web app
            List = async (s, p, n) => J.Page(await inv.GetMaterialIssuesAsync(s, p, n, null)),
            Get = async id => J.One(await inv.GetMaterialIssueAsync(id)),
            Create = _ => Task.FromResult(Ro("Material issues are created on the web app.")),
            Delete = async id => Gone(await inv.DeleteMaterialIssueAsync(id)),
            Actions = new List<EntityAction>
            {
                new()
                {
                    // Uses the same visibility rules as the stock adjustment actions, but runs
                    // ApproveMaterialIssueAsync and PostMaterialIssueAsync instead. Because Post
                    // is hidden on any status containing "Posted" with case ignored, a status such
                    // as "Unposted" also hides it, since it contains "posted". A material issue
                    // cannot be created or edited here: CanCreate and CanEdit are false, the field
                    // list is empty, and Create returns the Ro message. Delete and these two
                    // actions are the only changes available on this screen. The list call passes
                    // null as the fourth argument to GetMaterialIssuesAsync.
                    Label = "Approve", Icon = "check-circle", Style = "ok", SuccessText = "Material issue approved",
                    Visible = e => string.Equals(J.Str(e, "documentStatus"), "Draft", StringComparison.OrdinalIgnoreCase),
                    Run = async id => J.One(await inv.ApproveMaterialIssueAsync(id)),
                },
                new()
                {
                    Label = "Post", Icon = "package", Style = "primary", ConfirmText = "Post this material issue?", SuccessText = "Posted",
                    Visible = e => !(J.Str(e, "documentStatus") ?? "").Contains("Posted", StringComparison.OrdinalIgnoreCase),
                    Run = async id => J.One(await inv.PostMaterialIssueAsync(id)),
                },
            },
        });

        // ---- Stock reservation ---------------------------------------------
        Add(new EntityDef
        {
            Key = "reservation", Title = "Stock Reservation", Plural = "Stock Reservations",
            Icon = "lock", Color = "c1", CanCreate = false, CanEdit = false,
            ItemTitle = e => J.Str(e, "productName", "—"),
            ItemSub = e => Join(J.Str(e, "warehouseName"), J.Str(e, "referenceDocumentType"), Fmt.Date(J.Date(e, "reservedOn"))),
            ItemTrail = e => Fmt.Num(J.Dec(e, "reservedQuantity")),
            ItemBadge = e => J.Str(e, "status"),
            DetailFields = new List<string> { "productName", "warehouseName", "reservedQuantity", "referenceDocumentType", "reservedOn", "expiresOn", "status" },
            Fields = new List<FieldDef>(), // created when a document is reserved, not usually by hand
            List = async (s, p, n) => J.Page(await inv.GetStockReservationsAsync(s, p, n)),
            Get = async id => J.One(await inv.GetStockReservationAsync(id)),
            Create = _ => Task.FromResult(Ro("Stock reservations are created when documents are raised.")),
            Delete = async id => Gone(await inv.DeleteStockReservationAsync(id)),
        });

        // ---- Batch / serial tracking ---------------------------------------
        Add(new EntityDef
        {
            Key = "batch-serial", Title = "Batch / Serial", Plural = "Batch & Serial",
            Icon = "tag", Color = "c2",
            ItemTitle = e => Join(J.Str(e, "productName"), J.Str(e, "batchNo") ?? J.Str(e, "serialNo")),
            ItemSub = e => J.Date(e, "expiryDate").HasValue ? "Expires " + Fmt.Date(J.Date(e, "expiryDate")) : null,
            ItemTrail = e => J.Has(e, "quantity") ? Fmt.Num(J.Dec(e, "quantity")) : null,
            ItemBadge = e => J.Str(e, "status"),
            DetailFields = new List<string> { "productName", "batchNo", "serialNo", "manufactureDate", "expiryDate", "quantity", "status" },
            Fields = new List<FieldDef>
            {
                new("productId", "Product", type: FieldType.Lookup, required: true, lookup: LookupKind.Product, group: "Tracking", pick: "productName", isCode: true),
                new("batchNo", "Batch no.", type: FieldType.Text),
                new("serialNo", "Serial no.", type: FieldType.Text),
                new("manufactureDate", "Manufactured on", type: FieldType.Date),
                new("expiryDate", "Expiry date", type: FieldType.Date),
                new("warehouseId", "Warehouse", type: FieldType.Lookup, lookup: LookupKind.Warehouse, pick: "warehouseName"),
                new("quantity", "Quantity", type: FieldType.Number),
                new("status", "Status", type: FieldType.Select, value: "Active", options: new[] { "Active", "Blocked", "Expired", "Used", "Released", "Cancelled" }),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await inv.GetBatchSerialTrackingsAsync(s, p, n)),
            Get = async id => J.One(await inv.GetBatchSerialTrackingAsync(id)),
            Create = async o => J.One(await inv.CreateBatchSerialTrackingAsync(J.To<CreateBatchSerialTrackingRequest>(o))),
            Update = async (id, o) => J.One(await inv.UpdateBatchSerialTrackingAsync(id, J.To<UpdateBatchSerialTrackingRequest>(o))),
            Delete = async id => Gone(await inv.DeleteBatchSerialTrackingAsync(id)),
        });

        // ---- Valuation snapshots (read-only; produced by the inventory job) -
        Add(new EntityDef
        {
            Key = "valuation", Title = "Stock Valuation", Plural = "Stock Valuation",
            Icon = "bar-chart", Color = "c3", CanCreate = false, CanEdit = false, CanDelete = false,
            ItemTitle = e => J.Str(e, "productName", "—"),
            ItemSub = e => Join(J.Str(e, "warehouseName"), Fmt.Date(J.Date(e, "snapshotDate")), J.Str(e, "valuationMethod")),
            ItemTrail = e => Fmt.Money(J.Dec(e, "totalValue"), true),
            DetailFields = new List<string> { "productName", "warehouseName", "financialYearName", "snapshotDate", "quantity", "totalValue", "valuationMethod" },
            Fields = new List<FieldDef>(),
            List = async (s, p, n) => J.Page(await inv.GetValuationSnapshotsAsync(s, p, n)),
            Get = async id => J.One(await inv.GetValuationSnapshotAsync(id)),
            Create = _ => Task.FromResult(Ro("Valuation snapshots are produced by the inventory job.")),
        });

        // ---- Employee ------------------------------------------------------
        Add(new EntityDef
        {
            Key = "employee", Title = "Employee", Plural = "Employees",
            Icon = "user", Color = "c2",
            ItemTitle = e => J.Str(e, "employeeName", "—"),
            ItemSub = e => Join(J.Str(e, "employeeCode"), J.Str(e, "designation")),
            DetailFields = new List<string> { "employeeCode", "employeeName", "designation", "departmentCostCenterName", "isActive" },
            Fields = new List<FieldDef>
            {
                new("employeeCode", "Employee code", type: FieldType.Text, required: true, group: "Employee", isCode: true),
                new("employeeName", "Name", type: FieldType.Text, required: true),
                new("designation", "Designation", type: FieldType.Text),
                new("departmentCostCenterId", "Department / cost centre", type: FieldType.Lookup, lookup: LookupKind.CostCenter, pick: "departmentCostCenterName"),
                new("isActive", "Active", type: FieldType.Toggle, value: true),
            },
            List = async (s, p, n) => J.Page(await inv.GetEmployeesAsync(s, p, n, null)),
            Get = async id => J.One(await inv.GetEmployeeAsync(id)),
            Create = async o => J.One(await inv.CreateEmployeeAsync(J.To<CreateEmployeeRequest>(o))),
            Update = async (id, o) => J.One(await inv.UpdateEmployeeAsync(id, J.To<UpdateEmployeeRequest>(o))),
            Delete = async id => Gone(await inv.DeleteEmployeeAsync(id)),
        });
    }
}
