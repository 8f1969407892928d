-- The first schema: every table as MiniDbContext maps it. Decimals are stored as scaled integers
-- (quantities x1000, rates and prices x10000, other amounts x100); dates as ISO text.

CREATE TABLE "ActivityLogs" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_ActivityLogs" PRIMARY KEY AUTOINCREMENT,
    "At" TEXT NOT NULL,
    "Level" TEXT NOT NULL,
    "Area" TEXT NOT NULL,
    "Message" TEXT NOT NULL
);

CREATE TABLE "AppValues" (
    "Key" TEXT NOT NULL CONSTRAINT "PK_AppValues" PRIMARY KEY,
    "Value" TEXT NULL
);

CREATE TABLE "Companies" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Companies" PRIMARY KEY AUTOINCREMENT,
    "SyncId" TEXT NOT NULL,
    "CompanyName" TEXT NOT NULL,
    "BillType" TEXT NOT NULL,
    "Gstin" TEXT NULL,
    "StateId" INTEGER NULL,
    "Phone" TEXT NULL,
    "AddressLine1" TEXT NULL,
    "City" TEXT NULL,
    "PinCode" TEXT NULL,
    "CreatedOn" TEXT NOT NULL,
    "ModifiedOn" TEXT NULL
);

CREATE TABLE "Customers" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Customers" PRIMARY KEY AUTOINCREMENT,
    "SyncId" TEXT NOT NULL,
    "CustomerCode" TEXT NOT NULL,
    "LegalName" TEXT NOT NULL,
    "Phone" TEXT NULL,
    "Gstin" TEXT NULL,
    "Address" TEXT NULL,
    "StateId" INTEGER NULL,
    "IsDeleted" INTEGER NOT NULL,
    "DeletedOn" TEXT NULL,
    "CreatedOn" TEXT NOT NULL,
    "ModifiedOn" TEXT NULL
);

CREATE TABLE "MoneyEntries" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_MoneyEntries" PRIMARY KEY AUTOINCREMENT,
    "Kind" TEXT NOT NULL,
    "PartyId" INTEGER NOT NULL,
    "EntryDate" TEXT NOT NULL,
    "Amount" INTEGER NOT NULL,
    "Mode" TEXT NOT NULL,
    "InstrumentNo" TEXT NULL,
    "IsCancelled" INTEGER NOT NULL,
    "CreatedOn" TEXT NOT NULL,
    "ModifiedOn" TEXT NULL
);

CREATE TABLE "NumberSeries" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_NumberSeries" PRIMARY KEY AUTOINCREMENT,
    "Prefix" TEXT NOT NULL,
    "FinancialYear" TEXT NOT NULL,
    "LastNumber" INTEGER NOT NULL
);

CREATE TABLE "Products" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Products" PRIMARY KEY AUTOINCREMENT,
    "SyncId" TEXT NOT NULL,
    "ProductCode" TEXT NOT NULL,
    "ProductName" TEXT NOT NULL,
    "Barcode" TEXT NULL,
    "Unit" TEXT NULL,
    "HsnCode" TEXT NULL,
    "GstPercent" INTEGER NOT NULL,
    "SalesPrice" INTEGER NOT NULL,
    "CostPrice" INTEGER NULL,
    "OpeningStock" INTEGER NOT NULL,
    "StockTracked" INTEGER NOT NULL,
    "IsActive" INTEGER NOT NULL,
    "IsDeleted" INTEGER NOT NULL,
    "DeletedOn" TEXT NULL,
    "CreatedOn" TEXT NOT NULL,
    "ModifiedOn" TEXT NULL
);

CREATE TABLE "StockTransactions" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_StockTransactions" PRIMARY KEY AUTOINCREMENT,
    "ProductId" INTEGER NOT NULL,
    "TransactionType" TEXT NOT NULL,
    "TransactionDate" TEXT NOT NULL,
    "ReferenceDocumentId" INTEGER NOT NULL,
    "Quantity" INTEGER NOT NULL,
    "IsDeleted" INTEGER NOT NULL,
    "CreatedOn" TEXT NOT NULL
);

CREATE TABLE "Vendors" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Vendors" PRIMARY KEY AUTOINCREMENT,
    "SyncId" TEXT NOT NULL,
    "VendorCode" TEXT NOT NULL,
    "LegalName" TEXT NOT NULL,
    "Phone" TEXT NULL,
    "Gstin" TEXT NULL,
    "Address" TEXT NULL,
    "IsDeleted" INTEGER NOT NULL,
    "DeletedOn" TEXT NULL,
    "CreatedOn" TEXT NOT NULL,
    "ModifiedOn" TEXT NULL
);

CREATE TABLE "SalesInvoices" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_SalesInvoices" PRIMARY KEY AUTOINCREMENT,
    "SyncId" TEXT NOT NULL,
    "DocumentNo" TEXT NOT NULL,
    "DocumentDate" TEXT NOT NULL,
    "BilledAt" TEXT NOT NULL,
    "DocumentType" TEXT NOT NULL,
    "DocumentStatus" TEXT NOT NULL,
    "CustomerId" INTEGER NOT NULL,
    "GuestName" TEXT NULL,
    "GuestPhone" TEXT NULL,
    "IsIntraState" INTEGER NOT NULL,
    "PricesIncludeTax" INTEGER NOT NULL,
    "SubTotal" INTEGER NOT NULL,
    "DiscountAmount" INTEGER NOT NULL,
    "TaxableAmount" INTEGER NOT NULL,
    "TotalCgst" INTEGER NOT NULL,
    "TotalSgst" INTEGER NOT NULL,
    "TotalIgst" INTEGER NOT NULL,
    "TotalTaxAmount" INTEGER NOT NULL,
    "RoundOff" INTEGER NOT NULL,
    "GrandTotal" INTEGER NOT NULL,
    "PaidAmount" INTEGER NOT NULL,
    "BalanceAmount" INTEGER NOT NULL,
    "PaymentMode" TEXT NOT NULL,
    "ClientRequestId" TEXT NOT NULL,
    "PrintCount" INTEGER NOT NULL,
    "Remarks" TEXT NULL,
    "CancelledOn" TEXT NULL,
    "CreatedOn" TEXT NOT NULL,
    "ModifiedOn" TEXT NULL,
    CONSTRAINT "FK_SalesInvoices_Customers_CustomerId" FOREIGN KEY ("CustomerId") REFERENCES "Customers" ("Id") ON DELETE RESTRICT
);

CREATE TABLE "MoneyAllocations" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_MoneyAllocations" PRIMARY KEY AUTOINCREMENT,
    "MoneyEntryId" INTEGER NOT NULL,
    "InvoiceId" INTEGER NOT NULL,
    "Amount" INTEGER NOT NULL,
    CONSTRAINT "FK_MoneyAllocations_MoneyEntries_MoneyEntryId" FOREIGN KEY ("MoneyEntryId") REFERENCES "MoneyEntries" ("Id") ON DELETE RESTRICT
);

CREATE TABLE "PurchaseInvoices" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_PurchaseInvoices" PRIMARY KEY AUTOINCREMENT,
    "SyncId" TEXT NOT NULL,
    "DocumentNo" TEXT NOT NULL,
    "DocumentDate" TEXT NOT NULL,
    "DocumentStatus" TEXT NOT NULL,
    "VendorId" INTEGER NOT NULL,
    "VendorInvoiceNo" TEXT NULL,
    "TaxableAmount" INTEGER NOT NULL,
    "TotalTaxAmount" INTEGER NOT NULL,
    "RoundOff" INTEGER NOT NULL,
    "GrandTotal" INTEGER NOT NULL,
    "PaidAmount" INTEGER NOT NULL,
    "BalanceAmount" INTEGER NOT NULL,
    "PaymentMode" TEXT NOT NULL,
    "ClientRequestId" TEXT NOT NULL,
    "Remarks" TEXT NULL,
    "CancelledOn" TEXT NULL,
    "CreatedOn" TEXT NOT NULL,
    "ModifiedOn" TEXT NULL,
    CONSTRAINT "FK_PurchaseInvoices_Vendors_VendorId" FOREIGN KEY ("VendorId") REFERENCES "Vendors" ("Id") ON DELETE RESTRICT
);

CREATE TABLE "SalesInvoiceLines" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_SalesInvoiceLines" PRIMARY KEY AUTOINCREMENT,
    "SalesInvoiceId" INTEGER NOT NULL,
    "SortOrder" INTEGER NOT NULL,
    "ProductId" INTEGER NOT NULL,
    "Description" TEXT NOT NULL,
    "Unit" TEXT NULL,
    "HsnCode" TEXT NULL,
    "Quantity" INTEGER NOT NULL,
    "Rate" INTEGER NOT NULL,
    "GrossAmount" INTEGER NOT NULL,
    "DiscountAmount" INTEGER NOT NULL,
    "TaxableAmount" INTEGER NOT NULL,
    "TaxPercentage" INTEGER NOT NULL,
    "CgstAmount" INTEGER NOT NULL,
    "SgstAmount" INTEGER NOT NULL,
    "IgstAmount" INTEGER NOT NULL,
    "NetAmount" INTEGER NOT NULL,
    CONSTRAINT "FK_SalesInvoiceLines_SalesInvoices_SalesInvoiceId" FOREIGN KEY ("SalesInvoiceId") REFERENCES "SalesInvoices" ("Id") ON DELETE RESTRICT
);

CREATE TABLE "PurchaseInvoiceLines" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_PurchaseInvoiceLines" PRIMARY KEY AUTOINCREMENT,
    "PurchaseInvoiceId" INTEGER NOT NULL,
    "SortOrder" INTEGER NOT NULL,
    "ProductId" INTEGER NOT NULL,
    "Description" TEXT NOT NULL,
    "Quantity" INTEGER NOT NULL,
    "Rate" INTEGER NOT NULL,
    "TaxPercentage" INTEGER NOT NULL,
    "TaxableAmount" INTEGER NOT NULL,
    "TaxAmount" INTEGER NOT NULL,
    "NetAmount" INTEGER NOT NULL,
    CONSTRAINT "FK_PurchaseInvoiceLines_PurchaseInvoices_PurchaseInvoiceId" FOREIGN KEY ("PurchaseInvoiceId") REFERENCES "PurchaseInvoices" ("Id") ON DELETE RESTRICT
);

CREATE INDEX "IX_ActivityLogs_At" ON "ActivityLogs" ("At");

CREATE UNIQUE INDEX "IX_Customers_CustomerCode" ON "Customers" ("CustomerCode");

CREATE INDEX "IX_MoneyAllocations_InvoiceId" ON "MoneyAllocations" ("InvoiceId");

CREATE INDEX "IX_MoneyAllocations_MoneyEntryId" ON "MoneyAllocations" ("MoneyEntryId");

CREATE INDEX "IX_MoneyEntries_Kind_PartyId" ON "MoneyEntries" ("Kind", "PartyId");

CREATE UNIQUE INDEX "IX_NumberSeries_Prefix_FinancialYear" ON "NumberSeries" ("Prefix", "FinancialYear");

CREATE UNIQUE INDEX "IX_Products_Barcode" ON "Products" ("Barcode") WHERE "Barcode" IS NOT NULL AND "IsDeleted" = 0;

CREATE UNIQUE INDEX "IX_Products_ProductCode" ON "Products" ("ProductCode");

CREATE INDEX "IX_Products_ProductName" ON "Products" ("ProductName");

CREATE INDEX "IX_PurchaseInvoiceLines_PurchaseInvoiceId" ON "PurchaseInvoiceLines" ("PurchaseInvoiceId");

CREATE UNIQUE INDEX "IX_PurchaseInvoices_ClientRequestId" ON "PurchaseInvoices" ("ClientRequestId");

CREATE INDEX "IX_PurchaseInvoices_DocumentDate" ON "PurchaseInvoices" ("DocumentDate");

CREATE UNIQUE INDEX "IX_PurchaseInvoices_DocumentNo" ON "PurchaseInvoices" ("DocumentNo");

CREATE INDEX "IX_PurchaseInvoices_VendorId" ON "PurchaseInvoices" ("VendorId");

CREATE INDEX "IX_SalesInvoiceLines_SalesInvoiceId" ON "SalesInvoiceLines" ("SalesInvoiceId");

CREATE UNIQUE INDEX "IX_SalesInvoices_ClientRequestId" ON "SalesInvoices" ("ClientRequestId");

CREATE INDEX "IX_SalesInvoices_CustomerId" ON "SalesInvoices" ("CustomerId");

CREATE INDEX "IX_SalesInvoices_DocumentDate" ON "SalesInvoices" ("DocumentDate");

CREATE UNIQUE INDEX "IX_SalesInvoices_DocumentNo" ON "SalesInvoices" ("DocumentNo");

CREATE INDEX "IX_StockTransactions_ProductId" ON "StockTransactions" ("ProductId");

CREATE UNIQUE INDEX "IX_Vendors_VendorCode" ON "Vendors" ("VendorCode");

