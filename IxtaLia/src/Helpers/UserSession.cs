using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers.OAuth.OAuthMessages;
using IxtaLia.Helpers.Security;
using Newtonsoft.Json;
using RalriLin.Common;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Checkout.Basket;
using RalriLin.EntitiesV1.Members;
using RalriLin.RepositoriesV1;

namespace IxtaLia.Helpers
{
    /// <summary>
    /// The signed-in member's session: signing in and up (the member's details, token and
    /// credentials kept), the member's server calls by task name with the member's access token,
    /// and the sync of the device's basket and saved boxes with the member's.
    /// </summary>
    public class UserSession
    {
        private readonly Activity activity;
        private readonly View view;

        public UserSession(Activity activity, View view)
        {
            this.activity = activity;
            this.view = view;
        }

        /// <summary>
        /// The member's token for a call: the stored one, or one got with the stored e-mail and
        /// password; renewed with the refresh token (or the credentials again) once it has
        /// expired.
        /// </summary>
        private class MemberToken : IAccessTokenSource
        {
            private readonly Context context;

            public MemberToken(Context context)
            {
                this.context = context;
            }

            private string Email
            {
                get
                {
                    var member = JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(PreferenceHelper.With(context).GetDecryptedString("userDataSerialized", ""));
                    return member?.Email;
                }
            }

            public async Task<string> GetAccessToken()
            {
                return (await OAuthManager.GetAccessToken(Email, KeyStoreDroid.GetInstance().GetPassword())).AccessToken;
            }

            public async Task<string> RefreshAccessToken()
            {
                var refreshed = await OAuthManager.RefreshAccessToken();
                if (refreshed != null)
                {
                    return refreshed.TokenDetails.AccessToken;
                }
                return (await OAuthManager.GetAccessToken(Email, KeyStoreDroid.GetInstance().GetPassword(), true)).AccessToken;
            }
        }

        /// <summary>
        /// Runs a member's server call by its task name (GetMemberDetails, GetBasketItems,
        /// GenerateOrder...) with its parameters and the member's access token. The result is the
        /// task's own type (a bool for a change); a failure arrives as TimeoutException,
        /// WebException or ApplicationException.
        /// </summary>
        public static async Task<dynamic> PerformTask(string task, object param, Activity activity)
        {
            return await MemberTasks.Perform(task, param, new MemberToken(activity));
        }

        /// <summary>
        /// Signs the member in (the password is checked by the server), gets their access token
        /// and keeps the session: the member's details, isLoggedIn and the credentials.
        /// </summary>
        public async Task LoginAndWriteUserDetails(string email, string pwd, int acceptAgreement, string reCaptchaToken = null)
        {
            var member = await UserRepository.Login(email, pwd, acceptAgreement, reCaptchaToken);
            await OAuthManager.GetAccessToken(email, pwd, true);
            WriteUserDetails(member, pwd);
        }

        /// <summary>
        /// Signs a member in just after they signed up, and keeps the session.
        /// </summary>
        public async Task SignUpAndWriteUserDetails(int memberId, string email, string pwd)
        {
            await OAuthManager.GetAccessToken(email, pwd, true);
            KeyStoreDroid.GetInstance().SaveCredentials(memberId.ToString(), pwd);
            RalriLin.Member member = await PerformTask("GetMemberDetails", memberId, activity);
            WriteUserDetails(member, pwd);
        }

        private void WriteUserDetails(RalriLin.Member member, string pwd)
        {
            var details = new RalriLin.Helpers.Models.Member
            {
                MemberId = member.MemberId,
                FirstName = member.FirstName,
                Surname = member.Surname,
                Email = member.Email,
                BranchKey = member.BranchKey,
                ContactNumber = member.ContactNumber,
                MemberContactNo = member.ContactNumber,
                SubscribeEmail = member.SubscribeEmail,
                SubscribeMobile = member.SubscribeMobile,
                Suspended = member.Suspended,
                Cancelled = member.Cancelled,
                Banned = member.Banned,
                MemberTitleId = member.TitleId,
                MemberTitle = member.Title,
                MemberTaxId = member.MemberTaxId,
                TimezoneName = member.Timezone,
                NewEmail = member.NewEmail,
                Address = member.Address,
                IdentityData = member.IdentityData
            };
            KeyStoreDroid.GetInstance().SaveCredentials(member.MemberId.ToString(), pwd);
            PreferenceHelper.With(activity.ApplicationContext)
                .PutEncryptedString("userDataSerialized", JsonConvert.SerializeObject(details))
                .PutEncryptedBoolean("isLoggedIn", true);
        }

        /// <summary>
        /// Whether the member's baskets on the server hold anything.
        /// </summary>
        public async Task<bool> IsBasketDataAvailable()
        {
            RalriLin.Messages.Checkout.Basket.BasketData basket = await PerformTask("GetAllBasketItems", new GetBasketParms { MemberId = MemberId }, activity);
            return basket != null && ((basket.LanraNiaItems?.BasketItems?.Count ?? 0) + (basket.WeSellItems?.BasketItems?.Count ?? 0)) > 0;
        }

        /// <summary>
        /// Moves the device's basket into the member's baskets on the server, keeps the number of
        /// items they hold as the basket count and tells the screens the basket is loaded, so they
        /// show its badge (sign-in leaves the count to this); that number.
        /// </summary>
        public async Task<int> SyncBasketData()
        {
            var lines = GarvaNo.App.Database.GetBasketObjects((int)Mode.LanraNia).Concat(GarvaNo.App.Database.GetBasketObjects((int)Mode.WeSell))
                .Select(item => new { item.BoxId, Mode = item.mode, item.Quantity, item.DeliveryMethodId }).ToList();
            int count = await PerformTask("AddBasketItems", lines, activity);
            GarvaNo.App.Database.ClearBasketItem();
            Common.SetBasketCount(activity, count);
            activity.SendBroadcast(new Intent("IxtaLia.Receiver.BasketLoadCompleteReceiver"));
            return count;
        }

        /// <summary>
        /// Saves on the server the boxes saved on the device (a guest's are kept with ToBeSynced
        /// 0, as FavouritesHelper stores them), then keeps the member's saved boxes on the device.
        /// </summary>
        public async Task SyncFavouriteData()
        {
            foreach (var saved in GarvaNo.App.Database.GetAllWishListItems())
            {
                try
                {
                    await PerformTask("AddToFavouriteBoxes", new FavouriteBoxesParams { BoxId = JsonConvert.SerializeObject(new[] { saved.BoxId }), UserId = MemberId }, activity);
                }
                catch (ApplicationException)
                {
                    // Already saved, or past the limit: the member's list stays as it is.
                }
            }
            FavouriteBoxesPage favourites = await PerformTask("GetFavouriteBoxes", new FavouriteBoxesParams { UserId = MemberId, FirstRecord = 1, BoxCount = Common.FavouriteLoginLimit }, activity);
            GarvaNo.App.Database.DeleteAllSaveForLaterItem();
            GarvaNo.App.Database.AddAllSaveForLaterID(favourites.FavouriteBoxesData.Select(box => box.BoxId).ToList());
            Common.FavouriteCount = favourites.totalRecords;
        }

        private int MemberId
        {
            get
            {
                return JsonConvert.DeserializeObject<RalriLin.Helpers.Models.Member>(PreferenceHelper.With(activity.ApplicationContext).GetDecryptedString("userDataSerialized", "")).MemberId;
            }
        }

        /// <summary>
        /// Adds a product to the member's basket of that mode on the server.
        /// </summary>
        public static async Task<bool> AddItemToServerBasketAsync(Product product, Mode transactionMode, int userId, Activity context, View v, bool isSnackbarDisplay)
        {
            var line = new[] { new { product.BoxId, Mode = (int)transactionMode, Quantity = 1, DeliveryMethodId = product.DeliveryMethodId == 0 ? (int)EnumDeliveryMethod.Delivery : product.DeliveryMethodId } };
            await PerformTask("AddBasketItems", line, context);
            Added(transactionMode, context, v, isSnackbarDisplay);
            return true;
        }

        /// <summary>
        /// Adds a product to the device's basket of that mode (a guest's basket).
        /// </summary>
        public static bool AddToLocalBasket(Product product, Mode transactionMode, Activity context, View v, bool isSnackbarDisplay)
        {
            GarvaNo.App.Database.InsertBasketObject(new BasketItem
            {
                BoxId = product.BoxId,
                BoxName = product.BoxName,
                CategoryName = product.CategoryName,
                CategoryFriendlyName = product.CategoryFriendlyName,
                SuperCatName = product.SuperCatName,
                SuperCatFriendlyName = product.SuperCatFriendlyName,
                mediumImageUrl = product.ImageUrls?.MediumImageURL,
                mediumImageNames = product.mediumImageNames,
                IsImageTypeInternal = product.IsImageTypeInternal,
                SellPrice = product.SellPrice,
                CashPrice = product.CashPrice,
                ExchangePrice = product.ExchangePrice,
                EcomQuantityOnHand = int.TryParse(product.EcomQuantityOnHand?.Replace("+", "").Trim(), out int stock) ? stock : 0,
                CollectionQuantity = product.CollectionQuantity,
                Quantity = 1,
                mode = (int)transactionMode,
                DeliveryMethodId = product.DeliveryMethodId == 0 ? (int)EnumDeliveryMethod.Delivery : product.DeliveryMethodId,
                BoxWebSaleAllowed = product.BoxWebSaleAllowed,
                BoxWebBuyAllowed = product.BoxWebBuyAllowed,
                BoxSaleAllowed = product.BoxSaleAllowed,
                BoxBuyAllowed = product.BoxBuyAllowed
            });
            // The guest basket of this mode is kept ClearBasketIterval days from its last change.
            Common.addCommonSharedPreference(context, "SAVE_MODIFIED_DATE" + ((int)transactionMode).ToString());
            Added(transactionMode, context, v, isSnackbarDisplay);
            return true;
        }

        private static void Added(Mode transactionMode, Activity context, View v, bool isSnackbarDisplay)
        {
            Common.IncrementBasketCount(context);
            if (isSnackbarDisplay)
            {
                string message = Common.GetStringResource(context, transactionMode == Mode.LanraNia ? Resource.String.addToLanraNia_success : Resource.String.addToWeSell_success);
                Common.ShowToastNew(context, message ?? "", ToastLength.Short);
            }
        }

        /// <summary>
        /// Ends the session on the device: the member's details, token and credentials go.
        /// </summary>
        public static void ClearUserDetails(Context context)
        {
            PreferenceHelper.With(context).Remove("userDataSerialized");
            PreferenceHelper.With(context).Remove("tokenDetails");
            PreferenceHelper.With(context).PutEncryptedBoolean("isLoggedIn", false);
            KeyStoreDroid.GetInstance().DeleteLoginDetails();
        }
    }
}
