using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1.Members;
using RalriLin.EntitiesV1.OrderTracking;
using RalriLin.EntitiesV1.Settings;
using RalriLin.Messages.Checkout.Basket;
using RalriLin.Messages.Checkout.LanraniaOrders;
using RalriLin.Messages.OrderTracking;

namespace RalriLin.Common
{
    /// <summary>
    /// Where a member's access token comes from: the stored one, or a renewed one once the server
    /// says it has expired.
    /// </summary>
    public interface IAccessTokenSource
    {
        Task<string> GetAccessToken();

        Task<string> RefreshAccessToken();
    }

    /// <summary>
    /// The operations of a signed-in member, by task name: each is a POST of its parameters to
    /// member/{task} with the member's access token, answered with the task's result type. An
    /// expired token is renewed and the call made once more.
    /// </summary>
    public static class MemberTasks
    {
        static readonly Dictionary<string, Type> resultTypes = new Dictionary<string, Type>
        {
            { "GetPostLoginSettings", typeof(PostLoginSettings) },
            { "GetBasketItems", typeof(BasketData) },
            { "GetAllBasketItems", typeof(BasketData) },
            { "AddBasketItems", typeof(int) },
            { "DeleteBasketItems", typeof(bool) },
            { "DeleteClickAndCollectBasketItems", typeof(bool) },
            { "DeleteBulkClickAndCollectBasketItems", typeof(bool) },
            { "UpdateBasketItemQuantitiy", typeof(bool) },
            { "UpdateBasketItemDeliveryStatus", typeof(bool) },
            { "GetFavouriteBoxes", typeof(FavouriteBoxesPage) },
            { "AddToFavouriteBoxes", typeof(bool) },
            { "DeleteFavouriteBoxes", typeof(bool) },
            { "GetBackInStockData", typeof(BackInStockBoxesData) },
            { "DeleteBackInStockAlerts", typeof(bool) },
            { "RestoreDeleteBackInStockAlerts", typeof(bool) },
            { "GetBankDetails", typeof(BankDetailRootResponse) },
            { "SaveBankDetails", typeof(bool) },
            { "GetDropNGoMemberShipDetails", typeof(MembershipCardRootResponse) },
            { "ChangeMemberOrderAddress", typeof(bool) },
            { "ValidateVouchers", typeof(bool) },
            { "GeneratePaypalToken", typeof(string) },
            { "GenerateOrder", typeof(GenerateOrderData) },
            { "ProcessOrder", typeof(bool) },
            { "CheckoutLanraniaOrder", typeof(LanraNiaCheckoutRootResponse) },
            { "GenerateShippingLabel", typeof(LanraniaGenerateShippingLableResponse) },
            { "GetMemberOrders", typeof(MemberOrderData) },
            { "GetWeSellOrderDetails", typeof(WeSellOrderDetailsData) },
            { "GetLanraNiaOrderDetails", typeof(LanraNiaOrderDetails) },
            { "CancelOrder", typeof(bool) },
            { "GetMemberDetails", typeof(Member) },
            { "UpdateMemberDetails", typeof(bool) },
            { "ChangeMemberAddress", typeof(bool) },
            { "UpdatePassword", typeof(bool) },
            { "RevokeToken", typeof(bool) },
            { "CancelAccount", typeof(bool) },
            { "DeleteEmailVerification", typeof(bool) },
            { "GetMemberIdTypes", typeof(MemberIdTypesRootResponse) },
            { "GetMemberIdentityDetails", typeof(MemberIdentityDetailsRootReponse) },
            { "GetWalletAddress", typeof(WalletAddressRootResponse) },
            { "ChangeWalletAddress", typeof(ChangeWalletAddressRootResponse) }
        };

        public static async Task<object> Perform(string task, object param, IAccessTokenSource tokens)
        {
            if (!resultTypes.TryGetValue(task, out Type resultType))
            {
                throw new ArgumentException("Unknown task " + task, nameof(task));
            }
            string path = "member/" + task;
            try
            {
                return await WebApi.Post(resultType, path, param, await tokens.GetAccessToken());
            }
            catch (AccessTokenExpiredException)
            {
                return await WebApi.Post(resultType, path, param, await tokens.RefreshAccessToken());
            }
        }
    }

    /// <summary>
    /// A page of the member's saved boxes and how many there are.
    /// </summary>
    public class FavouriteBoxesPage
    {
        public int totalRecords { get; set; }
        public List<FavouriteBoxes> FavouriteBoxesData { get; set; }
    }

    /// <summary>
    /// A page of the member's back-in-stock alerts and how many there are.
    /// </summary>
    public class BackInStockBoxesData
    {
        public int totalRecords { get; set; }
        public List<BackInStockBox> BackInStockBoxesList { get; set; }
    }

    /// <summary>
    /// A box the member wants to hear of when it is back in stock.
    /// </summary>
    public class BackInStockBox
    {
        public int stockAlertId { get; set; }
        public string boxId { get; set; }
        public string boxName { get; set; }
        public string categoryName { get; set; }
        public string categoryFriendlyName { get; set; }
        public string superCatName { get; set; }
        public string superCatFriendlyName { get; set; }
        public bool IsImageTypeInternal { get; set; }
        public List<string> ImageNames { get; set; }
        public RalriLin.EntitiesV1.Boxes.ImageUrls ImageUrls { get; set; }
    }

    /// <summary>
    /// The member's drop &amp; go membership card: Response.MembershipCardResponse.
    /// </summary>
    public class MembershipCardRootResponse
    {
        public MembershipCardData Response { get; set; }
    }

    public class MembershipCardData
    {
        public MembershipCard MembershipCardResponse { get; set; }
    }

    public class MembershipCard
    {
        public string MembershipCardNumber { get; set; }
    }

    /// <summary>
    /// The member's wallet address of a kind: Response.WalletAddressData.WalletAddress.
    /// </summary>
    public class WalletAddressRootResponse
    {
        public WalletAddressResponse Response { get; set; }
    }

    public class WalletAddressResponse
    {
        public WalletAddressData WalletAddressData { get; set; }
    }

    public class WalletAddressData
    {
        public string WalletAddress { get; set; }
    }

    /// <summary>
    /// Whether a wallet address was saved: Response.IsWalletAddressUpdated.
    /// </summary>
    public class ChangeWalletAddressRootResponse
    {
        public ChangeWalletAddressResponse Response { get; set; }
    }

    public class ChangeWalletAddressResponse
    {
        public bool IsWalletAddressUpdated { get; set; }
    }
}
