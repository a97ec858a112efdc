/*
 * Builds the order requests for checkout and sends each one through UserSession.PerformTask. Each
 * method reads everything from the global IxtaLialication.Current: CheckoutData, AppSettings and
 * PlatformId. GenerateOrder and ProcessOrder mirror each other's branch on PaymentId, and
 * ProcessOrder needs the WeSellData fields (web order number, PSP reference, Worldpay and Barclays
 * data) that are filled in between the two calls. PlaceLanraNiaOrder is a separate, single-call
 * path that computes a cash value from the basket first. All three calls use the shared static
 * objActivity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using IxtaLia.Helpers.Models;
using IxtaLia.Wrappers;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1.Checkout.WesellOrders;
using RalriLin.Messages.Checkout;
using RalriLin.RepositoriesV1.Checkout;
using System.Linq;
using static IxtaLia.IxtaLialication;

namespace IxtaLia.Helpers.Checkout
{
    /// <summary>
    /// Request parameter pair carrying a member id and a LanraNia order id.
    /// </summary>
    internal class ShippingLableRequestParam
    {
        public int memberId { get; set; }
        public int LanraNiaOrderId { get; set; }
    }
    /// <summary>
    /// Static only: it keeps no state besides objActivity, so every call builds its parameters from
    /// whatever CheckoutData holds at that moment.
    /// </summary>
    public static class Checkout
    {
        /// <summary>
        /// Must be set before any order call, because every request passes it to
        /// UserSession.PerformTask.
        /// </summary>
        public static Activity objActivity;

        /// <summary>
        /// Builds the purchase order request entirely from the global CheckoutData. CartId and
        /// CustomerId both take UserId.
        /// </summary>
        public static async Task<GenerateOrderData> GenerateOrder()
        {
            // The client IP is fetched again on every call. CheckoutData.Basket must be non-null,
            // because TotalSellCost is read without a check.
            GenerateOrderParams generateOrderParams = new GenerateOrderParams
            {
                CartId = IxtaLialication.Current.CheckoutData.UserId,
                CustomerId = IxtaLialication.Current.CheckoutData.UserId,
                ClientIPAddress = Common.GetLocalIPAddress(),
                PlatformId = IxtaLialication.Current.PlatformId,
                PaymentId = IxtaLialication.Current.CheckoutData.PaymentId,
                TotalCartValue = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost
            };
            // Collection fields are sent only when the setting is on and a store is chosen.
            // ClicknCollectStoreDetails must be non-null whenever the setting is on.
            if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
            {
                // If no store is chosen, neither CollectionFallbackOption nor CollectionStoreId is
                // set, so the request carries whatever GenerateOrderParams starts with.
                if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null)
                {
                    generateOrderParams.CollectionFallbackOption = IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackMethodId;
                    generateOrderParams.CollectionStoreId = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId;
                }
            }

            // PaymentId is compared with both EnumOrderType.WeSell and EnumPaymentMethod values.
            // In the WeSell case the order is split, and the partial payment method decides which
            // extra payment data is attached.
            switch (IxtaLialication.Current.CheckoutData.PaymentId)
            {
                // WeSellData and its PartialPaymentMethod must be non-null here. Vouchers are
                // attached whatever the partial method is, so a split order always carries them.
                case (int)EnumOrderType.WeSell:
                    generateOrderParams.PartialPaymentId = IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId;
                    generateOrderParams.VoucherData = IxtaLialication.Current.CheckoutData.WeSellData.Vouchers;
                    // A partial payment id matched by none of these cases sends only the partial
                    // id and the vouchers.
                    switch (generateOrderParams.PartialPaymentId)
                    {
                        // Payment id 18 adds nothing at this stage; its reference is only sent by
                        // ProcessOrder.
                        case 18:
                            break;
                        // Unlike the direct PayPal case further down, this branch does not check
                        // PaypalInfo for null, so it must be set whenever a WeSell order's partial
                        // payment is PayPal.
                        case (int)EnumPaymentMethod.Paypal:
                            // With the V2 setting on, PayPal is identified by token; otherwise by
                            // the PayPal PaymentId. Both send PayerId. This split must match the
                            // one in ProcessOrder.
                            if (IxtaLialication.Current.AppSettings.IsPaypalV2ApiEnabled)
                            {
                                PaypalData paypalData = new PaypalData { PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId, PaypalToken = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaypalToken };
                                generateOrderParams.PaypalData = paypalData;
                            }
                            else
                            {
                                PaypalData paypalData = new PaypalData { PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId, PaymentId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaymentId };
                                generateOrderParams.PaypalData = paypalData;
                            }
                            break;
                        // Only SubpaymentId is sent here. The WorldpayData object follows later in
                        // ProcessOrder.
                        case (int)EnumPaymentMethod.Worldpay:
                            generateOrderParams.WorldpayPaymentId = IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId;
                            break;
                    }
                    break;
                // PartialPaymentId 0 marks a single, unsplit payment. Only PaypalInfo is
                // null-checked; WeSellData itself must still exist.
                case (int)EnumPaymentMethod.Paypal:
                    generateOrderParams.PartialPaymentId = 0;
                    // A null PaypalInfo here leaves PaypalData unset instead of throwing.
                    if (IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo != null)
                    {
                        if (IxtaLialication.Current.AppSettings.IsPaypalV2ApiEnabled)
                        {
                            PaypalData paypalData = new PaypalData { PaypalToken = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaypalToken, PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId };
                            generateOrderParams.PaypalData = paypalData;
                        }
                        else
                        {
                            PaypalData paypalData = new PaypalData { PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId, PaymentId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaymentId };
                            generateOrderParams.PaypalData = paypalData;
                        }
                    }
                    break;
                // A direct payment with id 18 only clears the partial id; its PSP reference and
                // BarclaysData are sent by ProcessOrder.
                case 18:
                    generateOrderParams.PartialPaymentId = 0;
                    break;
                // Same SubpaymentId as in the WeSell partial branch, but with PartialPaymentId
                // forced to 0.
                case (int)EnumPaymentMethod.Worldpay:
                    generateOrderParams.WorldpayPaymentId = IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId;
                    generateOrderParams.PartialPaymentId = 0;
                    break;
                // Bitcoin always sends these fixed cancel and return URLs.
                case (int)EnumPaymentMethod.BitCoin:
                    // PartialPaymentId is not assigned in this case, so it keeps the value
                    // GenerateOrderParams is created with.
                    generateOrderParams.BitcoinData = new BitcoinData
                    {
                        CancelUrl = "https://bitcoin-cancel.example",
                        ReturnUrl = "https://bitcoin-return.example"
                    };
                    break;
                // Any PaymentId matched by no case sends only the base fields, with no payment
                // extras.
                case (int)EnumPaymentMethod.JalteNorVoucher:
                    // The voucher case also leaves PartialPaymentId unassigned. WeSellData must be
                    // non-null for Vouchers to be read.
                    generateOrderParams.VoucherData = IxtaLialication.Current.CheckoutData.WeSellData.Vouchers;
                    break;
            }
            // The operation name selects the server call. The awaited result is handed straight
            // back to the caller.
            var response = await UserSession.PerformTask("GenerateOrder", generateOrderParams, objActivity);
            return response;
        }
        /// <summary>
        /// Second step after GenerateOrder. It sends the web order number and payment references
        /// collected in between, and uses the same branch layout so that both steps agree on the
        /// payment method.
        /// </summary>
        public static async Task<bool> ProcessOrder()
        {
            // A null or empty PspReference becomes string.Empty here. For example, with no PSP
            // reference a direct PayPal order sends "" as PaymentReference.
            ProcessOrderParams processOrderParams = new ProcessOrderParams
            {
                WebOrderNumber = IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber,
                CartId = IxtaLialication.Current.CheckoutData.UserId,
                CustomerId = IxtaLialication.Current.CheckoutData.UserId,
                ClientIPAddress = Common.GetLocalIPAddress(),
                PaymentReference = (string.IsNullOrEmpty(IxtaLialication.Current.CheckoutData.WeSellData.PspReference) ? string.Empty : IxtaLialication.Current.CheckoutData.WeSellData.PspReference),
                PlatformId = IxtaLialication.Current.PlatformId,
                PaymentId = IxtaLialication.Current.CheckoutData.PaymentId,
                TotalCartValue = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost
            };
            // This method has no Click and Collect fields and no Bitcoin case, so a Bitcoin order,
            // like any other unmatched id, sends only the base fields above.
            switch (IxtaLialication.Current.CheckoutData.PaymentId)
            {
                case (int)EnumOrderType.WeSell:
                    // Mirrors the WeSell case of GenerateOrder, so the partial id and vouchers are
                    // sent again in the second step.
                    processOrderParams.PartialPaymentId = IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId;
                    processOrderParams.VoucherData = IxtaLialication.Current.CheckoutData.WeSellData.Vouchers;
                    switch (processOrderParams.PartialPaymentId)
                    {
                        // Payment id 18 also carries BarclaysData together with its reference.
                        case 18:
                            // This overwrites the empty-string default with the raw PspReference,
                            // so a null reference goes out as null on this path rather than "".
                            processOrderParams.PaymentReference = IxtaLialication.Current.CheckoutData.WeSellData.PspReference;
                            processOrderParams.BarclaysData = IxtaLialication.Current.CheckoutData.WeSellData.BarclaysData;
                            break;
                        // The same PayPal data is set on PaypalInfo here, where GenerateOrder sets
                        // PaypalData. There is again no null check, so PaypalInfo must be set.
                        case (int)EnumPaymentMethod.Paypal:
                            if (IxtaLialication.Current.AppSettings.IsPaypalV2ApiEnabled)
                            {

                                PaypalData paypalData = new PaypalData { PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId, PaypalToken = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaypalToken };
                                processOrderParams.PaypalInfo = paypalData;
                            }
                            else
                            {
                                PaypalData paypalData = new PaypalData { PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId, PaymentId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaymentId };
                                processOrderParams.PaypalInfo = paypalData;
                            }
                            break;
                        case (int)EnumPaymentMethod.Worldpay:
                            // Only WorldpayData is sent for a WeSell partial Worldpay payment. The
                            // SubpaymentId already went with GenerateOrder.
                            processOrderParams.worldpayData = IxtaLialication.Current.CheckoutData.WeSellData.WorldpayData;
                            break;
                    }
                    break;
                // Same null guard as in GenerateOrder: a missing PaypalInfo leaves the PayPal data
                // unset and the request still goes out.
                case (int)EnumPaymentMethod.Paypal:
                    processOrderParams.PartialPaymentId = 0;
                    if (IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo != null)
                    {
                        if (IxtaLialication.Current.AppSettings.IsPaypalV2ApiEnabled)
                        {
                            PaypalData paypalData = new PaypalData { PaypalToken = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaypalToken, PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId };
                            processOrderParams.PaypalInfo = paypalData;
                        }
                        else
                        {

                            PaypalData paypalData = new PaypalData { PayerId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PayerId, PaymentId = IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo.PaymentId };
                            processOrderParams.PaypalInfo = paypalData;
                        }
                    }
                    break;
                // Same reference overwrite as the partial case with id 18, plus PartialPaymentId 0
                // for an unsplit payment.
                case 18:
                    processOrderParams.PaymentReference = IxtaLialication.Current.CheckoutData.WeSellData.PspReference;
                    processOrderParams.PartialPaymentId = 0;
                    processOrderParams.BarclaysData = IxtaLialication.Current.CheckoutData.WeSellData.BarclaysData;
                    break;
                // As in GenerateOrder, PartialPaymentId is not assigned for vouchers, whereas the
                // PayPal, 18 and Worldpay cases set it to 0.
                case (int)EnumPaymentMethod.JalteNorVoucher:
                    processOrderParams.VoucherData = IxtaLialication.Current.CheckoutData.WeSellData.Vouchers;
                    break;
                // Worldpay sends both the payment data and the SubpaymentId, whereas GenerateOrder
                // sent only the id.
                case (int)EnumPaymentMethod.Worldpay:
                    processOrderParams.worldpayData = IxtaLialication.Current.CheckoutData.WeSellData.WorldpayData;
                    processOrderParams.PartialPaymentId = 0;
                    processOrderParams.worldpayPaymentId = IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId;
                    break;
            }
            // The awaited result becomes the method's bool. The caller relies on it to know
            // whether the second step succeeded.
            var response = await UserSession.PerformTask("ProcessOrder", processOrderParams, objActivity);
            return response;
        }
        /// <summary>
        /// Submits a trade-in order. The cash value is computed locally from the basket before the
        /// call.
        /// </summary>
        public static async Task<LanraNiaCheckoutRootResponse> PlaceLanraNiaOrder()
        {
            // Both branches below overwrite this value. For an empty BasketItems list, Sum returns
            // zero.
            decimal beforeApiCallCashValue = 0.0M;
            // Voucher payment totals ExchangePrice; every other method totals CashPrice. A null
            // item, or an item whose CashPrice is zero, adds nothing even when paying by voucher.
            // Example: item A with cash 10, exchange 14, quantity 2, plus item B with cash 0,
            // exchange 5, gives 28 by voucher and 20 otherwise.
            if (IxtaLialication.Current.CheckoutData.PaymentId == Convert.ToInt32(EnumPaymentMethod.Voucher))
            {
                // BasketItems must be non-null. Null entries inside it are skipped by the lambda.
                beforeApiCallCashValue = IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == decimal.Zero ? decimal.Zero : (objItem.ExchangePrice * objItem.Quantity));
            }
            else
            {
                beforeApiCallCashValue = IxtaLialication.Current.CheckoutData.Basket.BasketItems.Sum(objItem => objItem == null || objItem.CashPrice == decimal.Zero ? decimal.Zero : (objItem.CashPrice * objItem.Quantity));
            }
            // A DropStore order forces RecycleId to 1 and sends PriceVarianceConsent, its
            // DropStoreId and mode 4. Any other order type sends the stored RecycleId, false, -1
            // and -1. Example: a DropStore order with DropStoreId 12 sends RecycleId 1,
            // DropStoreId 12 and mode 4. BitcoinInfo is read only when PaymentId equals
            // BitCoinPayment, because the conditional evaluates just the chosen branch; otherwise
            // the rate is 0.
            LanraNiaGenerateOrderParams lanraNiaGenerateOrderParams = new LanraNiaGenerateOrderParams
            {
                CartId = IxtaLialication.Current.CheckoutData.UserId,
                MemberId = IxtaLialication.Current.CheckoutData.UserId,
                PaymentId = IxtaLialication.Current.CheckoutData.PaymentId,
                CashValue = beforeApiCallCashValue,
                RecycleId = (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.DropStore) ? 1 : IxtaLialication.Current.CheckoutData.LanraNiaData.RecycleId,
                MemberIpAddress = Common.GetLocalIPAddress(),
                PlatformId = IxtaLialication.Current.PlatformId,
                Donate = IxtaLialication.Current.CheckoutData.LanraNiaData.Donate,
                DonateAmount = IxtaLialication.Current.CheckoutData.LanraNiaData.DonateAmount,
                CharityId = IxtaLialication.Current.CheckoutData.LanraNiaData.CharityId,
                BitcoinExchangeRate = (IxtaLialication.Current.CheckoutData.PaymentId == Enums.OrderPaymentId.BitCoinPayment) ? IxtaLialication.Current.CheckoutData.BitcoinInfo.ExchangeRate : 0.0M,
                GiftAid = IxtaLialication.Current.CheckoutData.LanraNiaData.GiftAid,
                LanraNiaDeclarationConfirmed = IxtaLialication.Current.CheckoutData.LanraNiaData.LanraNiaDeclarationConfirmed,
                PriceVarianceConsent = (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.DropStore) ? IxtaLialication.Current.CheckoutData.PriceVarianceConsent : false,
                DropStoreId = (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.DropStore) ? IxtaLialication.Current.CheckoutData.DropStoreId : -1,
                mode = (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.DropStore) ? 4 : -1
            };
            // The operation name differs from the GenerateOrder and ProcessOrder calls. The
            // computed CashValue is sent as is, with no server total checked here.
            var response = await UserSession.PerformTask("CheckoutLanraniaOrder", lanraNiaGenerateOrderParams, objActivity);
            return response;
        }
    }
}
