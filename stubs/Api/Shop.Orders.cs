/*
 * Turns basket lines into orders in the shop's order list, numbered from nextOrderNumber, then
 * lists, details, re-addresses or cancels them. No payment is ever taken. The paid flag is set
 * only when vouchers cover the total, when the PayPal checkout is already marked paid at
 * GenerateOrder, or when MarkPaid is called. The card, Barclays and PayPal page methods return
 * bare HTML or redirect addresses built from that flag. ProcessOrder must follow a paid
 * GenerateOrder before it takes stock and empties the sale basket. A trade-in order can change its
 * address or be cancelled only while it is still Requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using RalriLin.Constants;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1.Checkout.OrderTracking;
using RalriLin.EntitiesV1.OrderTracking;
using RalriLin.Messages.Checkout.LanraniaOrders;
using RalriLin.Messages.OrderTracking;

namespace IxtaLia.Api
{
    /// <summary>
    /// Orders: made from a basket, paid (a card or PayPal payment only when a test says so),
    /// listed, detailed, re-addressed and cancelled.
    /// </summary>
    public partial class Shop
    {
        const string AwaitingPayment = "Awaiting payment";
        const string Ordered = "Ordered";
        const string Requested = "Requested";
        const string Cancelled = "Cancelled";
        static readonly string[] Finished = { "Completed", "Collected", "Delivered", Cancelled };

        // PayPal checkouts by token: where PayPal sends the buyer back, and whether a test has
        // said the buyer paid.
        readonly Dictionary<string, PaypalCheckout> paypalCheckouts = new Dictionary<string, PaypalCheckout>();

        class PaypalCheckout
        {
            public int MemberId;
            public string ReturnUrl;
            public string CancelUrl;
            public bool Paid;
        }

        SeedOrder Order(SeedMember m, int number, EnumOrderType kind)
        {
            return orders.FirstOrDefault(o => o.WebOrderNumber == number && o.MemberId == m.MemberId && (o.Kind == kind || kind == EnumOrderType.LanraNia && o.Kind == EnumOrderType.Drop))
                ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no order " + number + ".", 404);
        }

        /// <summary>
        /// Every voucher must be known, unused, and worth what is claimed.
        /// </summary>
        bool ValidateVouchers(JToken list)
        {
            foreach (var v in list ?? new JArray())
            {
                var known = (seed.Vouchers ?? new List<Voucher>()).FirstOrDefault(k => k.VoucherNumber == (string)v["VoucherNumber"]);
                if (known == null || known.VoucherValue < (decimal)v["VoucherValue"])
                {
                    throw new ApiError(ErrorReasonCodes.InvalidRequest, "Voucher " + (string)v["VoucherNumber"] + " is not valid.");
                }
            }
            return true;
        }

        /// <summary>
        /// Makes a sale order of the sale basket; what the vouchers do not cover is paid on the
        /// card page (checkoutUrl, the query the app adds its addresses to), which answers unpaid
        /// until a test marks the order paid.
        /// </summary>
        GenerateOrderData GenerateOrder(SeedMember m, JToken q, string country, string baseUrl)
        {
            var basket = Basket(m, country, (int)Mode.WeSell).WeSellItems;
            if (basket.BasketItems.Count == 0)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "The basket is empty.");
            }
            var vouchers = q["VoucherData"]?.ToObject<List<Voucher>>() ?? new List<Voucher>();
            ValidateVouchers(q["VoucherData"]);
            var order = new SeedOrder
            {
                WebOrderNumber = nextOrderNumber++,
                MemberId = m.MemberId,
                Kind = EnumOrderType.WeSell,
                Date = DateTime.UtcNow,
                PaymentId = (int?)q["PaymentId"] ?? 0,
                DeliveryCharge = basket.DeliveryCharge,
                CollectionStoreId = (int?)q["CollectionStoreId"] ?? 0,
                Address = m.Address,
                Vouchers = vouchers,
                Lines = basket.BasketItems.Select(i => new SeedOrderLine { BoxId = i.BoxId, Quantity = i.Quantity, Price = i.SellPrice, DeliveryMethodId = i.DeliveryMethodId }).ToList()
            };
            string paypalToken = (string)q["PaypalData"]?["PaypalToken"];
            order.Paid = vouchers.Sum(v => v.VoucherValue) >= basket.TotalSellCost
                || paypalToken != null && paypalCheckouts.TryGetValue(paypalToken, out var paypal) && paypal.Paid;
            order.Status = order.Paid ? Ordered : AwaitingPayment;
            orders.Add(order);
            return new GenerateOrderData
            {
                WebOrderNumber = order.WebOrderNumber,
                WebOrderExpiry = order.Date.AddMinutes(30).ToString("o"),
                worldpayInfo = new WorldpayInfo { checkoutUrl = baseUrl + country + "/pay/hpp?order=" + order.WebOrderNumber }
            };
        }

        /// <summary>
        /// A PayPal checkout for the member: its page's address, holding the token, as PayPal
        /// answers.
        /// </summary>
        string GeneratePaypalToken(SeedMember m, JToken q, string country, string baseUrl)
        {
            string token = "EC-" + Guid.NewGuid().ToString("N").Substring(0, 17).ToUpperInvariant();
            paypalCheckouts[token] = new PaypalCheckout { MemberId = m.MemberId, ReturnUrl = (string)q["PaypalData"]?["ReturnUrl"], CancelUrl = (string)q["PaypalData"]?["CancelUrl"] };
            return baseUrl + country + "/pay/paypal?token=" + token;
        }

        /// <summary>
        /// Completes a paid sale order: its boxes leave the stock and the sale basket is emptied.
        /// An unpaid order is refused.
        /// </summary>
        bool ProcessOrder(SeedMember m, JToken q)
        {
            var order = Order(m, (int)q["WebOrderNumber"], EnumOrderType.WeSell);
            if (!order.Paid)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "Order " + order.WebOrderNumber + " has not been paid.");
            }
            if (order.Status == AwaitingPayment || order.Status == Ordered && Lines(m).Any(l => l.Mode == (int)Mode.WeSell))
            {
                foreach (var line in order.Lines)
                {
                    var box = Box(line.BoxId);
                    box.EcomStock = Math.Max(0, box.EcomStock - line.Quantity);
                }
                Lines(m).RemoveAll(l => l.Mode == (int)Mode.WeSell);
                order.Status = Ordered;
            }
            return true;
        }

        /// <summary>
        /// The card page of an order (Worldpay's hosted payment page, "hpp"); its Pay link (the
        /// query kept) gives the page's answer.
        /// </summary>
        public string PayPage(int number, string query)
        {
            var order = orders.FirstOrDefault(o => o.WebOrderNumber == number) ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no order " + number + ".", 404);
            return "<html><body><h1>Order " + number + "</h1><p>" + (order.Paid ? "Paid" : "Unpaid") + "</p><p><a href=\"hpp/result" + query + "\">Pay</a></p></body></html>";
        }

        /// <summary>
        /// Where the card page sends the shopper: the success address with the payment
        /// authorised if the order is paid, else the failure address.
        /// </summary>
        public string CardResult(int number, string successUrl, string failureUrl)
        {
            var order = orders.FirstOrDefault(o => o.WebOrderNumber == number) ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no order " + number + ".", 404);
            return order.Paid ? successUrl + (successUrl.Contains('?') ? "&" : "?") + "orderKey=" + number + "&paymentStatus=AUTHORISED" : failureUrl;
        }

        /// <summary>
        /// The post-login settings; the Barclays payment form's address, relative in the seed, is
        /// this server's Barclays page.
        /// </summary>
        RalriLin.EntitiesV1.Settings.PostLoginSettings PostLoginSettings(string country, string baseUrl)
        {
            var settings = Newtonsoft.Json.JsonConvert.DeserializeObject<RalriLin.EntitiesV1.Settings.PostLoginSettings>(Newtonsoft.Json.JsonConvert.SerializeObject(seed.PostLoginSettings));
            if (!string.IsNullOrEmpty(settings.barclaysFormActionUrl) && !settings.barclaysFormActionUrl.Contains("://"))
            {
                settings.barclaysFormActionUrl = baseUrl + country + "/" + settings.barclaysFormActionUrl;
            }
            return settings;
        }

        /// <summary>
        /// Barclays' payment page for the form the app posts: the fields must carry the signature
        /// of the shared secret (HMAC-SHA256 over the sorted names, then their values, joined by
        /// ':' with '\' and ':' escaped). Its Pay link gives the page's answer.
        /// </summary>
        public string BarclaysPage(IDictionary<string, string> form)
        {
            var fields = new SortedDictionary<string, string>(form.Where(f => f.Key != "merchantSig").ToDictionary(f => f.Key, f => f.Value), StringComparer.Ordinal);
            string signData = string.Join(":", fields.Keys.Concat(fields.Values).Select(v => (v ?? "").Replace("\\", "\\\\").Replace(":", "\\:")));
            using (var hmac = new System.Security.Cryptography.HMACSHA256(Convert.FromHexString(seed.PostLoginSettings.barclaysSharedSecret)))
            {
                if (Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signData))) != (form.TryGetValue("merchantSig", out string sig) ? sig : null))
                {
                    throw new ApiError(ErrorReasonCodes.InvalidRequest, "The payment form's signature is wrong.");
                }
            }
            int number = int.Parse(fields.GetValueOrDefault("merchantReference") ?? "0");
            var order = orders.FirstOrDefault(o => o.WebOrderNumber == number) ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no order " + number + ".", 404);
            string amount = (decimal.Parse(fields.GetValueOrDefault("paymentAmount") ?? "0") / 100).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            return "<html><body><h1>Barclaycard</h1><p>Order " + number + ": " + amount + " " + fields.GetValueOrDefault("currencyCode") + "</p><p>" + (order.Paid ? "Paid" : "Unpaid") + "</p><p><a href=\"barclays/result?merchantReference=" + number + "&resURL=" + Uri.EscapeDataString(fields.GetValueOrDefault("resURL") ?? "") + "\">Pay</a></p></body></html>";
        }

        /// <summary>
        /// Where Barclays' page sends the shopper: the result address with the payment authorised
        /// (and its reference) if the order is paid, else refused.
        /// </summary>
        public string BarclaysResult(int number, string resultUrl)
        {
            var order = orders.FirstOrDefault(o => o.WebOrderNumber == number) ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no order " + number + ".", 404);
            return resultUrl + "?merchantReference=" + number + (order.Paid ? "&authResult=AUTHORISED&pspReference=PSP" + number : "&authResult=REFUSED");
        }

        public string PaypalPage(string token)
        {
            var checkout = paypalCheckouts.GetValueOrDefault(token ?? "") ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no PayPal checkout " + token + ".", 404);
            return "<html><body><h1>PayPal</h1><p>Token " + token + ": " + (checkout.Paid ? "paid" : "unpaid") + "</p><p><a href=\"paypal/approve?token=" + token + "\">Pay</a> <a href=\"" + checkout.CancelUrl + "\">Cancel</a></p></body></html>";
        }

        /// <summary>
        /// The buyer approves: PayPal sends them back with the token and their payer id. Whether
        /// they paid shows when the order is processed.
        /// </summary>
        public string PaypalApprove(string token)
        {
            var checkout = paypalCheckouts.GetValueOrDefault(token ?? "") ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no PayPal checkout " + token + ".", 404);
            return checkout.ReturnUrl + "?token=" + token + "&PayerID=PAYER" + checkout.MemberId;
        }

        public bool MarkPaypalPaid(string token)
        {
            var checkout = paypalCheckouts.GetValueOrDefault(token ?? "") ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no PayPal checkout " + token + ".", 404);
            checkout.Paid = true;
            return true;
        }

        public bool MarkPaid(int number)
        {
            var order = orders.FirstOrDefault(o => o.WebOrderNumber == number) ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no order " + number + ".", 404);
            order.Paid = true;
            return true;
        }

        /// <summary>
        /// Makes a trade-in order of the trade-in basket (a drop order for mode 4), paid out by
        /// the chosen method once the goods are graded.
        /// </summary>
        LanraNiaCheckoutRootResponse TradeInOrder(SeedMember m, JToken q)
        {
            var lines = Lines(m).Where(l => l.Mode == (int)Mode.LanraNia).ToList();
            if (lines.Count == 0)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "The basket is empty.");
            }
            bool byVoucher = (int?)q["PaymentId"] == (int)EnumPaymentMethod.Voucher;
            var order = new SeedOrder
            {
                WebOrderNumber = nextOrderNumber++,
                MemberId = m.MemberId,
                Kind = (int?)q["mode"] == (int)EnumOrderType.DropStore ? EnumOrderType.Drop : EnumOrderType.LanraNia,
                Date = DateTime.UtcNow,
                Status = Requested,
                PaymentId = (int?)q["PaymentId"] ?? 0,
                CollectionStoreId = (int?)q["DropStoreId"] ?? 0,
                Address = m.Address,
                Lines = lines.Select(l => new SeedOrderLine { BoxId = l.BoxId, Quantity = l.Quantity, Price = byVoucher ? Box(l.BoxId).ExchangePrice : Box(l.BoxId).CashPrice }).ToList()
            };
            orders.Add(order);
            Lines(m).RemoveAll(l => l.Mode == (int)Mode.LanraNia);
            return new LanraNiaCheckoutRootResponse { Response = new LanraNiaCheckoutResponse { Data = new LanraNiaCheckoutData { WebOrderNumber = order.WebOrderNumber.ToString() } } };
        }

        /// <summary>
        /// The postage label of a trade-in order, as a small PDF.
        /// </summary>
        LanraniaGenerateShippingLableResponse ShippingLabel(SeedMember m, int number)
        {
            var order = Order(m, number, EnumOrderType.LanraNia);
            string address = seed.Stores.First().StoreName;
            string pdf = "%PDF-1.4\n% Order " + order.WebOrderNumber + " from " + m.FirstName + " " + m.Surname + " to " + address + "\n%%EOF\n";
            return new LanraniaGenerateShippingLableResponse { Ack = "Success", Data = new ShippingLabel { PdfBytes = Convert.ToBase64String(Encoding.ASCII.GetBytes(pdf)) } };
        }

        bool ChangeOrderAddress(SeedMember m, JToken q)
        {
            var address = q["UserAddress"].ToObject<Address>();
            var order = Order(m, address.AddressId, EnumOrderType.LanraNia);
            if (order.Status != Requested)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "The address of order " + order.WebOrderNumber + " can no longer change.");
            }
            order.Address = address;
            return true;
        }

        bool CancelOrder(SeedOrder order)
        {
            if (order.Status != Requested)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "Order " + order.WebOrderNumber + " can no longer be cancelled.");
            }
            order.Status = Cancelled;
            return true;
        }

        decimal Total(SeedOrder o) => o.Lines.Sum(l => l.Price * l.Quantity) + o.DeliveryCharge;

        MemberOrder Listed(SeedOrder o) => new MemberOrder
        {
            WebOrderNumber = o.WebOrderNumber,
            TrackingStatus = Finished.Contains(o.Status) ? "completed" : "active",
            OrderType = o.Kind == EnumOrderType.WeSell ? EnumOrderType.WeSellOrder : EnumOrderType.LanraNiaOrder,
            Date = o.Date,
            OrderStatus = o.Status,
            TotalOrderAmount = Total(o),
            OrderInfo = o.Lines.Select(l =>
            {
                var box = Box(l.BoxId);
                var store = seed.Stores.FirstOrDefault(s => s.StoreId == o.CollectionStoreId);
                return new OrderInfo
                {
                    BoxName = box.BoxName,
                    Quantity = l.Quantity,
                    SellPrice = l.Price,
                    SuperCatFriendlyName = SuperCategoryOf(box).SuperCatFriendlyName,
                    Image = new OrderImage { small = Size(box.ImageUrl, "s"), medium = Size(box.ImageUrl, "m"), large = Size(box.ImageUrl, "l") },
                    ImageNames = new List<string>(),
                    DeliveryMethodId = l.DeliveryMethodId,
                    CollectionStoreId = l.DeliveryMethodId == (int)EnumDeliveryMethod.Collection ? o.CollectionStoreId : 0,
                    CollectionStoreName = l.DeliveryMethodId == (int)EnumDeliveryMethod.Collection && store != null ? store.StoreName : ""
                };
            }).ToList()
        };

        /// <summary>
        /// A page of the member's orders of a mode (1 trade-in, 2 sale, 4 drop) and tracking
        /// status ("active", "completed", or any), newest first.
        /// </summary>
        MemberOrderData MemberOrders(SeedMember m, JToken q)
        {
            int mode = (int?)q["Mode"] ?? 0, first = Math.Max(1, (int?)q["FirstRecord"] ?? 1), count = (int?)q["OrderCount"] ?? 10;
            string status = (string)q["TrackingStatus"];
            IEnumerable<MemberOrder> Page(EnumOrderType kind) => orders.Where(o => o.MemberId == m.MemberId && o.Kind == kind).OrderByDescending(o => o.Date)
                .Select(Listed).Where(o => status != "active" && status != "completed" || o.TrackingStatus == status).Skip(first - 1).Take(count);
            return new MemberOrderData
            {
                LanraniaOrders = mode == 1 ? Page(EnumOrderType.LanraNia).ToList() : new List<MemberOrder>(),
                WesellOrders = mode == 2 ? Page(EnumOrderType.WeSell).ToList() : new List<MemberOrder>(),
                DropOrders = mode == 4 ? Page(EnumOrderType.Drop).ToList() : new List<MemberOrder>(),
                TotalWesellOrders = orders.Count(o => o.MemberId == m.MemberId && o.Kind == EnumOrderType.WeSell)
            };
        }

        WeSellOrderDetailsData SaleOrderDetails(SeedOrder o)
        {
            var store = seed.Stores.FirstOrDefault(s => s.StoreId == o.CollectionStoreId);
            decimal vouchers = (o.Vouchers ?? new List<Voucher>()).Sum(v => v.VoucherValue);
            var payments = new List<PaymentDetail>();
            if (vouchers > 0)
            {
                payments.Add(new PaymentDetail { PaymentId = (int)EnumPaymentMethod.JalteNorVoucher, PaymentTypeName = "JalteNor Voucher", AmountPaid = Math.Min(vouchers, Total(o)), AmountActual = vouchers });
            }
            if (Total(o) > vouchers)
            {
                string method = seed.PaymentMethods["sale"].FirstOrDefault(p => p.PaymentId == o.PaymentId)?.PaymentTypeName ?? "Card";
                payments.Add(new PaymentDetail { PaymentId = o.PaymentId, PaymentTypeName = o.Paid ? method : method + " (unpaid)", AmountPaid = o.Paid ? Total(o) - vouchers : 0, AmountActual = Total(o) - vouchers, PaymentReference = o.Paid ? "PAY" + o.WebOrderNumber : null });
            }
            return new WeSellOrderDetailsData
            {
                DeliveryCharge = o.DeliveryCharge,
                PaymentDetails = payments,
                // One entry for each delivery method of its lines: the parcel's number and link once
                // dispatched, no number before.
                TrackingDetails = o.Lines.Select(l => l.DeliveryMethodId).Distinct()
                    .Select(d => o.Tracking?.FirstOrDefault(t => t.DeliveryMethod == d) ?? new TrackingDetail { DeliveryMethod = d }).ToList(),
                WeSellOrderDetails = new WeSellOrderDetails
                {
                    OrderDate = o.Date,
                    OrderStatus = o.Status,
                    PaymentTypeName = payments.Count > 1 ? "Split" : payments.FirstOrDefault()?.PaymentTypeName,
                    // The items' cost: the screen adds the delivery charge to it.
                    Amount = Total(o) - o.DeliveryCharge,
                    CollectionStoreInfo = store == null ? null : new CollectionStoreInfo { StoreId = store.StoreId, StoreName = store.StoreName, AddressLine1 = store.AddressLine1, AddressLine2 = store.AddressLine2, City = store.City, Postcode = store.Postcode, StoreTiming = store.Timings },
                    WesellAddressInfo = o.Address == null ? null : new WeSellAddressInfo { CustomerName = o.Address.Name, AddressLine1 = o.Address.AddressLine1, AddressLine2 = o.Address.AddressLine2, Town = o.Address.Town, County = o.Address.County, Postcode = o.Address.Postcode, Country = o.Address.Country },
                    WeSellOrderBoxes = o.Lines.Select(l =>
                    {
                        var box = Box(l.BoxId);
                        return new WeSellOrderBox
                        {
                            BoxId = box.BoxId,
                            BoxName = box.BoxName,
                            CategoryName = CategoryOf(box).CategoryFriendlyName,
                            CategoryFriendlyName = CategoryOf(box).CategoryFriendlyName,
                            SuperCatName = SuperCategoryOf(box).SuperCatFriendlyName,
                            SuperCatFriendlyName = SuperCategoryOf(box).SuperCatFriendlyName,
                            Quantity = l.Quantity,
                            SellPrice = l.Price,
                            DeliveryMethod = l.DeliveryMethodId,
                            CollectionStatus = l.DeliveryMethodId == (int)EnumDeliveryMethod.Collection ? (o.Status == Ordered ? "Ready to collect" : o.Status) : null,
                            CollectionExpiryTime = o.Date.AddDays(7),
                            ImageUrl = new RalriLin.EntitiesV1.Boxes.ImageUrls { Small = Size(box.ImageUrl, "s"), Medium = Size(box.ImageUrl, "m"), Large = Size(box.ImageUrl, "l") },
                            ImageNames = new List<string>()
                        };
                    }).ToList()
                }
            };
        }

        LanraNiaOrderDetails TradeInOrderDetails(SeedOrder o)
        {
            var store = seed.Stores.FirstOrDefault(s => s.StoreId == o.CollectionStoreId);
            return new LanraNiaOrderDetails
            {
                CanUpdateAddress = o.Status == Requested ? 1 : 0,
                AddressInfo = o.Address,
                Date = o.Date,
                PaymentType = seed.PaymentMethods["tradein"].FirstOrDefault(p => p.PaymentId == o.PaymentId)?.PaymentTypeName,
                DropStoreId = store?.StoreId ?? 0,
                DropStoreName = store?.StoreName,
                LanraniaOrderBoxes = o.Lines.Select(l =>
                {
                    var box = Box(l.BoxId);
                    return new LanraNiaOrderBox
                    {
                        BoxId = box.BoxId,
                        BoxName = box.BoxName,
                        Status = o.Status,
                        SuperCatFriendlyName = SuperCategoryOf(box).SuperCatFriendlyName,
                        CategoryFriendlyName = CategoryOf(box).CategoryFriendlyName,
                        Price = l.Price,
                        OriginalPrice = l.Price,
                        CanShowPrice = true,
                        StatusUpdateTime = o.Date
                    };
                }).ToList()
            };
        }
    }
}
