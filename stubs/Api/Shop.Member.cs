/*
 * Routes each member task name to a handler that reads or changes that member's records held by
 * the shop: basket lines kept per member id, saved boxes, back-in-stock alerts, bank details,
 * wallet addresses and profile fields. Any task name not listed raises a 404 ApiError, and
 * handlers raise ApiError when a check fails. Basket lines match on box id (ignoring case), on
 * mode (anything other than trade-in counts as sale) and, when one is given, on delivery method.
 * Adding to the basket caps each line at the seed's limit for its mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RalriLin.Common;
using RalriLin.Constants;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1.Checkout.OrderTracking;
using RalriLin.EntitiesV1.Members;
using RalriLin.EntitiesV1.OrderTracking;
using RalriLin.Messages.Checkout.Basket;
using RalriLin.Messages.Checkout.LanraniaOrders;
using RalriLin.Messages.OrderTracking;

namespace IxtaLia.Api
{
    /// <summary>
    /// What a signed-in member does, one method a task (POST member/{task}).
    /// </summary>
    public partial class Shop
    {
        public object MemberTask(string task, SeedMember m, JToken q, string country, string baseUrl)
        {
            switch (task)
            {
                case "GetPostLoginSettings": return PostLoginSettings(country, baseUrl);
                case "GetBasketItems": return Basket(m, country, (int?)q["Mode"] ?? 0);
                case "GetAllBasketItems": return Basket(m, country, 0);
                case "AddBasketItems": return AddToBasket(m, q);
                case "DeleteBasketItems":
                case "DeleteClickAndCollectBasketItems":
                    return Lines(m).RemoveAll(l => Same(l, q)) > 0;
                case "DeleteBulkClickAndCollectBasketItems": return DeleteBulk(m, JObject.Parse((string)q["BulkItemData"]));
                case "UpdateBasketItemQuantitiy": return SetQuantity(m, q);
                case "UpdateBasketItemDeliveryStatus": return SetDelivery(m, q["BasketData"]);
                case "GetFavouriteBoxes": return Favourites(m, country, (int?)q["FirstRecord"] ?? 1, (int?)q["BoxCount"] ?? 10);
                case "AddToFavouriteBoxes": return AddFavourites(m, JArray.Parse((string)q["BoxId"]).Select(t => (string)t));
                case "DeleteFavouriteBoxes": return m.Favourites.RemoveAll(id => string.Equals(id, (string)q["BoxId"], StringComparison.OrdinalIgnoreCase)) > 0;
                case "GetBackInStockData": return BackInStock(m, (int?)q["FirstRecord"] ?? 1, (int?)q["Count"] ?? 10);
                case "DeleteBackInStockAlerts": return MarkAlerts(m, (int?)q["StockAlertId"] ?? 0, true);
                case "RestoreDeleteBackInStockAlerts": return MarkAlerts(m, (int?)q["StockAlertId"] ?? 0, false);
                case "GetBankDetails": return new BankDetailRootResponse { Response = new BankDetailResponse { BankDetails = m.BankDetails } };
                case "SaveBankDetails": return SaveBankDetails(m, q);
                case "GetDropNGoMemberShipDetails":
                    return new MembershipCardRootResponse { Response = new MembershipCardData { MembershipCardResponse = new MembershipCard { MembershipCardNumber = m.MembershipCardNumber } } };
                case "ChangeMemberOrderAddress": return ChangeOrderAddress(m, q);
                case "ValidateVouchers": return ValidateVouchers(q["Vouchers"]);
                case "GeneratePaypalToken": return GeneratePaypalToken(m, q, country, baseUrl);
                case "GenerateOrder": return GenerateOrder(m, q, country, baseUrl);
                case "ProcessOrder": return ProcessOrder(m, q);
                case "CheckoutLanraniaOrder": return TradeInOrder(m, q);
                case "GenerateShippingLabel": return ShippingLabel(m, (int)q["LanraNiaOrderId"]);
                case "GetMemberOrders": return MemberOrders(m, q);
                case "GetWeSellOrderDetails": return SaleOrderDetails(Order(m, (int)q["WebOrderId"], EnumOrderType.WeSell));
                case "GetLanraNiaOrderDetails": return TradeInOrderDetails(Order(m, (int)q["WebOrderId"], EnumOrderType.LanraNia));
                case "CancelOrder": return CancelOrder(Order(m, (int)q["WebOrderId"], EnumOrderType.LanraNia));
                case "GetMemberDetails": return Public(m);
                case "UpdateMemberDetails": return UpdateMember(m, q["Member"]);
                case "ChangeMemberAddress":
                    m.Address = q["UserAddress"].ToObject<Address>();
                    return true;
                case "UpdatePassword": return UpdatePassword(m, q);
                case "RevokeToken":
                    RevokeRefresh(m);
                    return true;
                case "CancelAccount":
                    m.Cancelled = true;
                    Revoke(m);
                    return true;
                case "DeleteEmailVerification":
                    m.NewEmail = null;
                    return true;
                case "GetMemberIdTypes":
                    return new MemberIdTypesRootResponse { response = new MemberIdTypesResponse { data = seed.IdTypes.Select(t => new Datum { idTypeId = t.idTypeId, idType = t.idType, displayExpiryDate = t.displayExpiryDate }).ToList() } };
                case "GetMemberIdentityDetails":
                    return new MemberIdentityDetailsRootReponse { response = new MemberIdentityDetailsResponse { data = new MemberIdentityDetailsData { idModData = (seed.IdTypes.FirstOrDefault(t => t.idTypeId == (int)q)?.Documents) ?? new List<IdModData>() } } };
                case "GetWalletAddress":
                    m.Wallets.TryGetValue((int)q["PaymentType"], out string wallet);
                    return new WalletAddressRootResponse { Response = new WalletAddressResponse { WalletAddressData = new WalletAddressData { WalletAddress = wallet } } };
                case "ChangeWalletAddress":
                    m.Wallets[(int)q["PaymentTypeId"]] = (string)q["WalletAddress"];
                    return new ChangeWalletAddressRootResponse { Response = new ChangeWalletAddressResponse { IsWalletAddressUpdated = true } };
                default:
                    throw new ApiError(ErrorReasonCodes.NotFound, "There is no task " + task + ".", 404);
            }
        }

        // ---- baskets ----

        List<BasketLine> Lines(SeedMember m)
        {
            if (!baskets.TryGetValue(m.MemberId, out var lines))
            {
                baskets[m.MemberId] = lines = new List<BasketLine>();
            }
            return lines;
        }

        /// <summary>
        /// The trade-in mode is 1, the sale mode 2; a temporary sale line (3) is a sale line.
        /// </summary>
        static int ModeOf(JToken q) => ((int?)q["Mode"] ?? (int?)q["mode"] ?? 0) == (int)Mode.LanraNia ? (int)Mode.LanraNia : (int)Mode.WeSell;

        static bool Same(BasketLine line, JToken q)
        {
            int? delivery = (int?)q["DeliveryMethodId"] ?? (int?)q["deliveryMethodId"];
            return string.Equals(line.BoxId, (string)q["BoxId"] ?? (string)q["boxId"], StringComparison.OrdinalIgnoreCase) && line.Mode == ModeOf(q)
                && (delivery == null || delivery == 0 || line.DeliveryMethodId == delivery);
        }

        /// <summary>
        /// The member's baskets (mode 1 trade-in, 2 sale, 0 both); the sale basket's delivery
        /// charge is waived from the waiving amount on.
        /// </summary>
        BasketData Basket(SeedMember m, string country, int mode)
        {
            var items = Lines(m).Select(l => BasketItem(Box(l.BoxId), l, country)).ToList();
            var data = new BasketData();
            if (mode != (int)Mode.WeSell)
            {
                data.LanraNiaItems = new LanraNiaBasketItems { BasketItems = items.Where(i => i.mode == (int)Mode.LanraNia).ToList() };
            }
            if (mode != (int)Mode.LanraNia)
            {
                var sale = items.Where(i => i.mode == (int)Mode.WeSell).ToList();
                decimal cost = sale.Sum(i => i.SellPrice * i.Quantity);
                bool sent = sale.Any(i => i.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery);
                decimal charge = sent && cost < seed.PreLoginSettings.waiveDeliveryCharge ? seed.PreLoginSettings.deliveryCharge : 0;
                data.WeSellItems = new WeSellBasketItems { BasketItems = sale, SellCost = cost, DeliveryCharge = charge, TotalSellCost = cost + charge };
            }
            return data;
        }

        /// <summary>
        /// Adds lines ({BoxId, Mode, Quantity, DeliveryMethodId}) to the baskets, a line of a box
        /// already there adding to its quantity; the number of items in the baskets.
        /// </summary>
        int AddToBasket(SeedMember m, JToken q)
        {
            var lines = Lines(m);
            foreach (var item in q)
            {
                var box = Box((string)item["BoxId"]);
                int quantity = Math.Max(1, (int?)item["Quantity"] ?? 1);
                var line = lines.FirstOrDefault(l => Same(l, item));
                if (line == null)
                {
                    lines.Add(line = new BasketLine { BoxId = box.BoxId, Mode = ModeOf(item), DeliveryMethodId = (int?)item["DeliveryMethodId"] ?? (int)EnumDeliveryMethod.Delivery });
                }
                line.Quantity += quantity;
                int limit = line.Mode == (int)Mode.LanraNia ? seed.PreLoginSettings.LanraniaBasketItemQuantityLimit : seed.PreLoginSettings.WesellBasketItemQuantityLimit;
                line.Quantity = Math.Min(line.Quantity, limit);
            }
            return lines.Sum(l => l.Quantity);
        }

        bool SetQuantity(SeedMember m, JToken q)
        {
            var line = Lines(m).FirstOrDefault(l => Same(l, q)) ?? throw new ApiError(ErrorReasonCodes.NotFound, "The box is not in the basket.", 404);
            int quantity = (int)q["Quantity"];
            if (line.Mode == (int)Mode.WeSell && quantity > Box(line.BoxId).EcomStock)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "Only " + Box(line.BoxId).EcomStock + " of this box are left.");
            }
            line.Quantity = quantity;
            return true;
        }

        bool SetDelivery(SeedMember m, JToken data)
        {
            foreach (var item in data["wesellItems"])
            {
                var line = Lines(m).FirstOrDefault(l => l.Mode == (int)Mode.WeSell && string.Equals(l.BoxId, (string)item["boxId"], StringComparison.OrdinalIgnoreCase));
                if (line != null)
                {
                    line.DeliveryMethodId = (int)item["deliveryMethodId"];
                    line.Quantity = (int?)item["quantity"] ?? line.Quantity;
                }
            }
            return true;
        }

        bool DeleteBulk(SeedMember m, JObject items)
        {
            var sent = items["wesellDeliveryItems"]?.Select(t => (string)t).ToList() ?? new List<string>();
            var collected = items["wesellCollectionItems"]?.Select(t => (string)t).ToList() ?? new List<string>();
            Lines(m).RemoveAll(l => l.Mode == (int)Mode.WeSell
                && (sent.Contains(l.BoxId) && l.DeliveryMethodId == (int)EnumDeliveryMethod.Delivery || collected.Contains(l.BoxId) && l.DeliveryMethodId == (int)EnumDeliveryMethod.Collection));
            return true;
        }

        // ---- saved boxes and alerts ----

        FavouriteBoxesPage Favourites(SeedMember m, string country, int first, int count)
        {
            return new FavouriteBoxesPage
            {
                totalRecords = m.Favourites.Count,
                FavouriteBoxesData = m.Favourites.Skip(first - 1).Take(count).Select(id =>
                {
                    var box = Box(id);
                    var n = NewBox(box, country);
                    return new FavouriteBoxes
                    {
                        BoxId = box.BoxId,
                        BoxName = box.BoxName,
                        CategoryName = n.CategoryName,
                        CategoryFriendlyName = n.CategoryFriendlyName,
                        SuperCatName = n.SuperCatName,
                        SuperCatFriendlyName = n.SuperCatFriendlyName,
                        CashPrice = box.CashPrice.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        ExchangePrice = box.ExchangePrice.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        SellPrice = box.SellPrice.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        OutOfEcomStock = n.OutOfEcomStock.ToString(),
                        EcomQuantityOnHand = box.EcomStock,
                        CollectionQuantity = n.CollectionQuantity,
                        DeliveryMethodId = n.DeliveryMethodId,
                        ImageUrl = n.ImageURLs.MediumImageURL,
                        ImageNames = new List<string>(),
                        BoxBuyAllowed = n.BoxBuyAllowed,
                        BoxSaleAllowed = n.BoxSaleAllowed,
                        BoxWebBuyAllowed = n.BoxWebBuyAllowed,
                        BoxWebSaleAllowed = n.BoxWebSaleAllowed
                    };
                }).ToList()
            };
        }

        /// <summary>
        /// Saves boxes: one already saved is FAVOURITE1199, one past the limit FAVOURITE1198, one
        /// the shop does not sell online 1235.
        /// </summary>
        bool AddFavourites(SeedMember m, IEnumerable<string> boxIds)
        {
            foreach (string id in boxIds)
            {
                var box = Box(id);
                if (m.Favourites.Contains(box.BoxId, StringComparer.OrdinalIgnoreCase))
                {
                    throw new ApiError(ErrorReasonCodes.FavouriteAlreadySaved, "The box is already saved.");
                }
                if (m.Favourites.Count >= seed.PreLoginSettings.FavouritesBoxesAddCountLimit)
                {
                    throw new ApiError(ErrorReasonCodes.FavouriteLimitReached, "No more boxes can be saved.");
                }
                if (box.SellPrice == 0)
                {
                    throw new ApiError(ErrorReasonCodes.FavouriteNotAllowed, "");
                }
                m.Favourites.Add(box.BoxId);
            }
            return true;
        }

        BackInStockBoxesData BackInStock(SeedMember m, int first, int count)
        {
            var live = alerts[m.MemberId].Where(a => !a.Deleted).ToList();
            return new BackInStockBoxesData
            {
                totalRecords = live.Count,
                BackInStockBoxesList = live.Skip(first - 1).Take(count).Select(a =>
                {
                    var box = Box(a.BoxId);
                    return new BackInStockBox
                    {
                        stockAlertId = a.Id,
                        boxId = box.BoxId,
                        boxName = box.BoxName,
                        categoryName = CategoryOf(box).CategoryFriendlyName,
                        categoryFriendlyName = CategoryOf(box).CategoryFriendlyName,
                        superCatName = SuperCategoryOf(box).SuperCatFriendlyName,
                        superCatFriendlyName = SuperCategoryOf(box).SuperCatFriendlyName,
                        ImageNames = new List<string>(),
                        ImageUrls = new RalriLin.EntitiesV1.Boxes.ImageUrls { Small = Size(box.ImageUrl, "s"), Medium = Size(box.ImageUrl, "m"), Large = Size(box.ImageUrl, "l") }
                    };
                }).ToList()
            };
        }

        /// <summary>
        /// Deletes (or restores) an alert, or all of them when the id is 0.
        /// </summary>
        bool MarkAlerts(SeedMember m, int alertId, bool deleted)
        {
            var marked = alerts[m.MemberId].Where(a => alertId == 0 || a.Id == alertId).ToList();
            marked.ForEach(a => a.Deleted = deleted);
            return marked.Count > 0;
        }

        // ---- member details ----

        /// <summary>
        /// Sets the fields the update carries (the news subscriptions come with the contact
        /// number, as the contact screens send them). A new e-mail needs the password (1240) and
        /// must be free (1202); it waits for verification when the setting asks for it.
        /// </summary>
        bool UpdateMember(SeedMember m, JToken q)
        {
            var changes = q.ToObject<RalriLin.Member>();
            if (changes.Email != null && !string.Equals(changes.Email, m.Email, StringComparison.OrdinalIgnoreCase))
            {
                if (seed.PostLoginSettings.isPasswordRequiredForEmailChange && changes.Password != m.Password)
                {
                    throw new ApiError(ErrorReasonCodes.LoginFailed, "The password is wrong.");
                }
                if (MemberByEmail(changes.Email) != null)
                {
                    throw new ApiError(ErrorReasonCodes.EmailExistsOrUnverified, "This e-mail address is already registered.");
                }
                if (seed.PostLoginSettings.isMyAccountEmailVerificationEnabled)
                {
                    m.NewEmail = changes.Email;
                    emailTokens[Guid.NewGuid().ToString("N")] = m;
                }
                else
                {
                    m.Email = changes.Email;
                }
            }
            if (q["FirstName"] != null) m.FirstName = changes.FirstName;
            if (q["Surname"] != null) m.Surname = changes.Surname;
            if (q["MemberTaxId"] != null) m.MemberTaxId = changes.MemberTaxId;
            if (q["ContactNumber"] != null)
            {
                m.ContactNumber = changes.ContactNumber;
                m.SubscribeEmail = changes.SubscribeEmail;
                m.SubscribeMobile = changes.SubscribeMobile;
            }
            if (q["IdentityData"] != null) m.IdentityData = changes.IdentityData;
            if (q["Timezone"] != null)
            {
                SetTimezone(m, changes.Timezone);
            }
            return true;
        }

        /// <summary>
        /// Sets a member's time zone, given by its name or its id.
        /// </summary>
        void SetTimezone(SeedMember m, string nameOrId)
        {
            var zone = seed.Timezones.FirstOrDefault(z => z.TimezoneName == nameOrId || z.TimezoneId.ToString() == nameOrId)
                ?? throw new ApiError(ErrorReasonCodes.InvalidRequest, "There is no time zone " + nameOrId + ".");
            m.TimezoneId = zone.TimezoneId;
            m.Timezone = zone.TimezoneName;
        }

        /// <summary>
        /// Keeps the member's bank account: name, sort code and number are needed, and unless
        /// duplicates are allowed no other member may have the same account.
        /// </summary>
        bool SaveBankDetails(SeedMember m, JToken q)
        {
            var details = q["BankDetails"]?.ToObject<BankDetails>();
            if (details == null || string.IsNullOrWhiteSpace(details.AccountName) || string.IsNullOrWhiteSpace(details.SortCode) || string.IsNullOrWhiteSpace(details.AccountNumber))
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "The account name, sort code and account number are needed.");
            }
            if (!((bool?)q["IsDuplicateAllowed"] ?? false) && seed.Members.Any(o => o != m && o.BankDetails != null && o.BankDetails.SortCode == details.SortCode && o.BankDetails.AccountNumber == details.AccountNumber))
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "This bank account is already another member's.");
            }
            m.BankDetails = details;
            return true;
        }

        bool UpdatePassword(SeedMember m, JToken q)
        {
            if ((string)q["OldPassword"] != m.Password)
            {
                throw new ApiError(ErrorReasonCodes.LoginFailed, "The current password is wrong.");
            }
            string password = (string)q["NewPassword"];
            if (string.IsNullOrEmpty(password) || password.Length < 6)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "The password must have at least 6 characters.");
            }
            m.Password = password;
            return true;
        }
    }
}
