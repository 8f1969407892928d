using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Model.Pos
{
    /// <summary>
    /// The bill being built. Pure and side-effect free - the UI owns one and calls in.
    /// </summary>
    public sealed class PosCart
    {
        /// <summary>
        /// Idempotency key sent with the bill. Regenerated on Clear().
        /// </summary>
        public string ClientRequestId { get; private set; } = Guid.NewGuid().ToString("N");

        private readonly List<PosCartLine> _lines = [];
        private readonly Stack<(Guid Id, decimal Qty)> _history = new();

        public IReadOnlyList<PosCartLine> Lines => _lines;
        public PosCustomerDto? Customer { get; set; }
        public decimal BillDiscPct { get; set; }   // bill-level
        public decimal BillDiscAmt { get; set; }   // bill-level, amount wins if both set
        public int? HeldBillId { get; set; }
        public bool IsEmpty => _lines.Count == 0;
        public bool PricesIncludeTax { get; set; }
        public string BillType { get; set; } = "TaxInvoice";

        private bool ChargesTax => PosBillTypes.ChargesTax(BillType);

        /// <summary>
        /// A line carries the item's TaxPercent only when the bill type charges tax. Resolving it here
        /// rather than in each UI means the displayed total, the wire payload, and the rebuilt receipt
        /// all reach the same number.
        /// </summary>
        private decimal TaxPercentOf(PosCartLine l) => ChargesTax ? l.Product.TaxPercent : 0m;

        /// <summary>Running totals of the current lines, with or without tax-inclusive prices.</summary>
        public PosEstimate Estimate(bool pricesIncludeTax)
        {
            var gross = _lines.Sum(l => l.Net);
            // A bill discount amount greater than zero overrides the percent. A percent is rounded
            // to 2 places first, so 10% of 999.95 gives 100.00.
            var billDisc = BillDiscAmt > 0 ? BillDiscAmt : Math.Round(gross * BillDiscPct / 100, 2, MidpointRounding.AwayFromZero);
            // This cap keeps the discounted total from going below zero when the bill discount
            // exceeds the lines' net.
            billDisc = Math.Min(billDisc, gross);

            decimal sub = 0, discSum = 0, taxable = 0, tax = 0;
            foreach (var l in _lines)
            {
                // The bill discount is split in proportion to each line's net. A 10.00 discount
                // over nets of 60 and 40 gives 6 and 4. A zero gross skips the division.
                var apportioned = gross > 0 ? billDisc * l.Net / gross : 0;
                var tp = TaxPercentOf(l);
                // Tax-inclusive prices are reduced to their pre-tax base, so 118 at 18% becomes
                // 100. A zero-rate line is left as it is.
                var div = pricesIncludeTax && tp > 0 ? 1 + tp / 100 : 1;
                var rowGross = l.Gross / div;
                var rowDisc = (l.Discount + apportioned) / div;
                var rowTaxable = rowGross - rowDisc;
                sub += rowGross; discSum += rowDisc; taxable += rowTaxable;
                // Rows stay unrounded here, and only the returned totals are rounded.
                tax += rowTaxable * tp / 100;
            }
            var payable = taxable + tax;
            // The total is rounded to a whole unit, and the difference is reported as round-off. A
            // payable of 99.50 gives 100 and 0.50.
            var rounded = Math.Round(payable, 0, MidpointRounding.AwayFromZero);
            return new PosEstimate(R(sub), R(discSum), R(taxable), R(tax), R(rounded - payable),
                                   rounded, _lines.Count, _lines.Sum(l => l.Qty));
        }

        private static decimal R(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// The stand-in response used when the server is unreachable, recomputed locally from the cart.
        /// </summary>
        public PosBillResponse BuildProvisional(
            string tempBillNo, string counterCode, string cashier, string company,
            bool pricesIncludeTax, IReadOnlyList<PosPaymentRequest> payments)
        {
            var gross = _lines.Sum(l => l.Net);
            var billDisc = BillDiscAmt > 0 ? BillDiscAmt : Math.Round(gross * BillDiscPct / 100, 2, MidpointRounding.AwayFromZero);
            billDisc = Math.Min(billDisc, gross);

            var rows = new List<PosReceiptLine>();
            decimal sub = 0, discSum = 0, taxable = 0, tax = 0, halves = 0;
            int n = 0;
            foreach (var l in _lines)
            {
                var apportioned = gross > 0 ? billDisc * l.Net / gross : 0;
                var tp = TaxPercentOf(l);
                var div = pricesIncludeTax && tp > 0 ? 1 + tp / 100 : 1;
                // Each row is rounded before it is summed, so every receipt line's Taxable plus
                // Tax equals its Net, and the lines add up to the printed totals.
                var rowGross = R(l.Gross / div);
                var rowDisc = R((l.Discount + apportioned) / div);
                var rowTaxable = rowGross - rowDisc;
                var rowTax = R(rowTaxable * tp / 100);
                // The first tax half is the sum of each row's rounded half. Sgst takes whatever
                // remains of the tax, so the two always add back to TotalTax. A row tax of 0.05
                // splits as 0.03 and 0.02.
                sub += rowGross; discSum += rowDisc; taxable += rowTaxable; tax += rowTax; halves += R(rowTax / 2);

                rows.Add(new PosReceiptLine
                {
                    LineNo = ++n, ProductId = l.Product.Id, Name = l.Name, Code = l.Product.Code,
                    Quantity = l.Qty, Rate = R(l.Rate / div), Discount = rowDisc,
                    Taxable = rowTaxable, TaxPercent = tp, Tax = rowTax, Net = rowTaxable + rowTax,
                });
            }
            var payable = taxable + tax;
            var rounded = Math.Round(payable, 0, MidpointRounding.AwayFromZero);

            // Cash only covers what the other tenders leave of the total; the rest goes back as change.
            var collectedNonCash = payments.Where(p => !p.Mode.Equals("Cash", StringComparison.OrdinalIgnoreCase)).Sum(p => p.Amount);
            var tenderedCash = payments.Where(p => p.Mode.Equals("Cash", StringComparison.OrdinalIgnoreCase)).Sum(p => p.Amount);
            // Cash covers only what the other tenders leave unpaid, and never goes below zero.
            // With a 500 total, 200 by card and 400 cash, 300 is applied and 100 goes back as
            // change.
            var cashApplied = Math.Max(0m, Math.Min(tenderedCash, rounded - collectedNonCash));

            // Credit is counted among the non-cash tenders but is owed rather than paid, so
            // PaidAmount subtracts it again.
            var credit = payments.Where(p => p.Mode.Equals("Credit", StringComparison.OrdinalIgnoreCase)).Sum(p => p.Amount);
            var cashLeft = cashApplied;

            return new PosBillResponse
            {
                BillNo = tempBillNo,
                BillDate = DateTime.Now,
                Status = "Offline",
                BillType = BillType,
                IsWalkIn = Customer is null || Customer.IsWalkIn,
                CounterCode = counterCode, CashierName = cashier, CompanyName = company,
                CustomerName = Customer?.Name ?? "Cash Customer",
                CustomerPhone = Customer?.Phone,
                Lines = rows,
                SubTotal = R(sub), Discount = R(discSum), Taxable = R(taxable),
                Cgst = R(halves), Sgst = R(tax - R(halves)), TotalTax = R(tax),
                RoundOff = R(rounded - payable), GrandTotal = rounded,
                PaidAmount = collectedNonCash - credit + cashApplied, CreditAmount = credit,
                // What the customer handed over, and what is handed back.
                CashTendered = tenderedCash,
                ChangeReturned = Math.Max(0, tenderedCash - cashApplied),
                // Several cash legs share the applied cash in their order, so the legs add up to it.
                Payments = payments.Select(p =>
                {
                    var cash = p.Mode.Equals("Cash", StringComparison.OrdinalIgnoreCase);
                    var applied = cash ? Math.Min(p.Amount, cashLeft) : p.Amount;
                    if (cash) cashLeft -= applied;
                    return new PosReceiptPayment { Mode = p.Mode, Amount = applied, Tendered = cash ? p.Amount : null, ReferenceNo = p.ReferenceNo };
                }).ToList(),
            };
        }

        /// <summary>
        /// JSON snapshot of the cart for local persistence.
        /// </summary>
        public string ToJson()
        {
            // A walk-in customer is saved without an id or name, and LoadJson treats a missing id
            // as walk-in. The phone is kept either way. Undo history, HeldBillId and
            // ClientRequestId are not saved.
            var s = new SavedCart(
                _lines.Select(l => new SavedLine(l.Product, l.Qty, l.DiscPct, l.DiscAmt, l.RateOverride, l.Option)).ToList(),
                Customer?.IsWalkIn == false ? Customer.Id : null,
                Customer?.IsWalkIn == false ? Customer.Name : null,
                Customer?.Phone, BillDiscPct, BillDiscAmt);
            return System.Text.Json.JsonSerializer.Serialize(s);
        }

        /// <summary>
        /// Restores a saved bill. A bill saved without a customer id gets the walk-in customer.
        /// </summary>
        public void LoadJson(string json, PosCustomerDto walkIn)
        {
            // Clearing first empties the undo history and issues a new ClientRequestId, so a
            // restored draft never reuses the earlier id.
            Clear();
            var s = System.Text.Json.JsonSerializer.Deserialize<SavedCart>(json);
            // A JSON literal null leaves the cart cleared with Customer still null, not the
            // walk-in customer.
            if (s is null) return;
            foreach (var l in s.Lines)
                _lines.Add(new PosCartLine { Product = l.Product, Option = l.Option, Qty = l.Qty, DiscPct = l.DiscPct, DiscAmt = l.DiscAmt, RateOverride = l.RateOverride });
            BillDiscPct = s.BillDiscPct;
            BillDiscAmt = s.BillDiscAmt;
            Customer = s.CustomerId is { } id
                ? new PosCustomerDto { Id = id, Name = s.CustomerName ?? "", Phone = s.CustomerPhone }
                : walkIn;
        }

        private sealed record SavedLine(PosProductDto Product, decimal Qty, decimal DiscPct, decimal DiscAmt, decimal? RateOverride = null, PosSaleOption? Option = null);
        private sealed record SavedCart(List<SavedLine> Lines, int? CustomerId, string? CustomerName, string? CustomerPhone,
                                        decimal BillDiscPct, decimal BillDiscAmt);

        public PosCartLine Add(PosProductDto product, decimal qty, PosSaleOption? option = null)
        {
            // An add merges only into a line with the same product, pack and variant that has no
            // discount or rate override. Otherwise a new line is started, so an adjusted price is
            // never extended to the added quantity.
            var existing = _lines.FirstOrDefault(l =>
                l.Product.Id == product.Id
                && l.Option?.PackId == option?.PackId && l.Option?.VariantId == option?.VariantId
                && l.DiscPct == 0 && l.DiscAmt == 0 && l.RateOverride == null);
            if (existing is null)
            {
                existing = new PosCartLine { Product = product, Option = option, Qty = qty };
                _lines.Add(existing);
            }
            else existing.Qty += qty;

            // The history records the quantity this call added, so undo takes back exactly that
            // amount from a merged line.
            _history.Push((existing.Id, qty));
            return existing;
        }

        public void SetQty(PosCartLine line, decimal qty)
        {
            // A quantity of zero or less removes the line and also its undo history.
            if (qty <= 0) { Remove(line); return; }
            line.Qty = qty;
        }

        /// <summary>
        /// Pack/variant lines cannot be re-rated: their price is the saleable unit's own.
        /// Returns a reason when refused, or null when the rate was applied.
        /// </summary>
        public string? SetRate(PosCartLine line, decimal rate)
        {
            rate = R(rate);
            if (line.Option is not null && rate != line.ListRate)
                return "A pack or variant sells at its own price. Use a discount instead.";

            // Back to the product's own rate is just a reset - always allowed, no rule to breach.
            var decimal64 = rate;
            if (decimal64 != line.Product.Rate)
            {
                var reason = PosRules.CheckRate(line.Product, rate, PricesIncludeTax, ChargesTax);
                if (reason is not null) return reason;
            }

            // A rate equal to the list rate is stored as no override, so the request sends null
            // and the server uses the rate card.
            line.RateOverride = rate == line.ListRate ? null : rate;
            return null;
        }

        public void Remove(PosCartLine line)
        {
            _lines.Remove(line);
            // Drop this line's entries from the history so undo never resurrects a removed line.
            var keep = _history.Reverse().Where(h => h.Id != line.Id).ToList();
            _history.Clear();
            // A stack enumerates newest first. Reversing it and pushing the entries back in that
            // order keeps the newest entry on top.
            foreach (var (id, q) in keep) _history.Push((id, q));
        }

        /// <summary>Undoes the most recent add. Returns the affected line's name, or null.</summary>
        public string? UndoLast()
        {
            if (_history.Count == 0) return null;
            var (id, q) = _history.Pop();
            var line = _lines.FirstOrDefault(l => l.Id == id);
            if (line is null) return null;
            line.Qty -= q;
            // The name is read before a line that has dropped to zero is removed.
            var name = line.Name;
            if (line.Qty <= 0) _lines.Remove(line);
            return name;
        }

        public void Clear()
        {
            _lines.Clear();
            _history.Clear();
            Customer = null;
            BillDiscPct = 0;
            BillDiscAmt = 0;
            HeldBillId = null;
            // A fresh bill must not replay the last one's id.
            ClientRequestId = Guid.NewGuid().ToString("N");
        }

        public CreatePosBillRequest ToRequest(int sessionId, IReadOnlyList<PosPaymentRequest> payments) => new()
        {
            SessionId = sessionId,
            CustomerId = Customer?.IsWalkIn == false ? Customer.Id : null,
            ClientRequestId = ClientRequestId,
            Lines = _lines.Select(l => new PosBillLineRequest
            {
                ProductId = l.Product.Id,
                VariantId = l.Option?.VariantId,
                PackId = l.Option?.PackId,
                Quantity = l.Qty,
                Rate = l.RateOverride,                // null => rate card
                DiscountAmount = l.DiscAmt > 0 ? l.DiscAmt : null,
                DiscountPercent = l.DiscAmt <= 0 && l.DiscPct > 0 ? l.DiscPct : null,
            }).ToList(),
            BillDiscountAmount = BillDiscAmt > 0 ? BillDiscAmt : null,
            BillDiscountPercent = BillDiscAmt <= 0 && BillDiscPct > 0 ? BillDiscPct : null,
            Payments = payments,
            HeldBillId = HeldBillId,
        };
    }
}
