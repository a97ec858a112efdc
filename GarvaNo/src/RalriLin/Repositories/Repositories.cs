using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RalriLin.Common;
using RalriLin.Entities;
using RalriLin.Entities.iOS;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Add;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Boxes;
using RalriLin.EntitiesV1.Boxes.BoxLists;
using RalriLin.EntitiesV1.Checkout.Basket;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Members;
using RalriLin.EntitiesV1.Settings;
using RalriLin.EntitiesV1.Stores;
using RalriLin.Messages.Content.Franchises;
using RalriLin.Messages.Stores;

// The repositories of the shop's web API, one static class of async calls per area, in the
// namespaces the app imports them from. Every call goes through WebApi, which turns failures
// into TimeoutException, WebException or ApplicationException.

namespace RalriLin.Repositories
{
    /// <summary>
    /// The home screen's banners and product carousels.
    /// </summary>
    public static class HomeRepository
    {
        public static Task<List<HomeScreenBanner>> GetBannerData()
        {
            return WebApi.Get<List<HomeScreenBanner>>("home/banners");
        }

        public static Task<HomeScreenRootResposne> GetHomeScreenData(HomeScreenDataType type)
        {
            return WebApi.Get<HomeScreenRootResposne>("home/boxes?" + WebApi.Query(("type", type)));
        }
    }

    /// <summary>
    /// A member's request to be told the price of a box that shows none.
    /// </summary>
    public static class SearchRepository
    {
        public static Task<bool> SubmitPriceRequest(string email, string boxId)
        {
            return WebApi.Post<bool>("boxes/pricerequest", new { Email = email, BoxId = boxId });
        }
    }
}

namespace RalriLin.RepositoriesV1
{
    /// <summary>
    /// The catalogue's tree: super-categories, their product lines and their categories.
    /// </summary>
    public static class CategoryRepository
    {
        public static Task<SuperCategoryListRootResposne> GetSuperCategories()
        {
            return WebApi.Get<SuperCategoryListRootResposne>("categories/super");
        }

        public static Task<ProductLineRootResposne> GetProductLines(List<int> superCatIds)
        {
            return WebApi.Get<ProductLineRootResposne>("categories/productlines?" + WebApi.Query(("superCatIds", string.Join(",", superCatIds))));
        }

        public static Task<CategoryListRootResponse> GetCategories(List<int> productLineIds)
        {
            return WebApi.Get<CategoryListRootResponse>("categories?" + WebApi.Query(("productLineIds", string.Join(",", productLineIds))));
        }
    }

    /// <summary>
    /// The box search (filters, sort, pages) and the predictive suggestions.
    /// </summary>
    public static class SearchRepository
    {
        /// <summary>
        /// Category 1 and store -1 mean all; a min or max price of 0 means no bound. attribute
        /// holds the chosen values of each attribute id.
        /// </summary>
        public static Task<SearchResultData> SearchBoxes(string query, List<int> categoryId, int superCatId, bool isInstock, bool isAvailableOnline,
            List<int> storeIds, int minPrice, int maxPrice, int pageNumber, int pageSize, string sortBy = null, string orderBy = null,
            Dictionary<string, List<string>> attribute = null, string attributes = null)
        {
            return WebApi.Post<SearchResultData>("boxes/search", new
            {
                Query = query,
                CategoryIds = categoryId,
                SuperCatId = superCatId,
                InStock = isInstock,
                AvailableOnline = isAvailableOnline,
                StoreIds = storeIds,
                MinPrice = minPrice,
                MaxPrice = maxPrice,
                PageNumber = pageNumber,
                PageSize = pageSize,
                SortBy = sortBy,
                OrderBy = orderBy,
                Attributes = attribute
            });
        }

        public static Task<List<PredictiveSearchItem>> SuggestBoxes(string query)
        {
            return WebApi.Get<List<PredictiveSearchItem>>("boxes/suggest?" + WebApi.Query(("q", query)));
        }
    }

    /// <summary>
    /// The stores: all of them, those near a point, those taking drop-offs, one store's details,
    /// and those that can hand over a basket's boxes.
    /// </summary>
    public static class StoreRepository
    {
        public static Task<List<NearestStore>> GetNearestStores(string latitude, string longitude)
        {
            return WebApi.Get<List<NearestStore>>("stores/nearest?" + WebApi.Query(("lat", latitude), ("lng", longitude)));
        }

        public static Task<List<Store>> GetAllStores()
        {
            return WebApi.Get<List<Store>>("stores");
        }

        public static Task<List<Store>> GetAllDropnGoStores()
        {
            return WebApi.Get<List<Store>>("stores/dropngo");
        }

        public static Task<StoreDetailsData> GetStoreDetails(int storeId)
        {
            return WebApi.Get<StoreDetailsData>("stores/" + storeId);
        }

        /// <summary>
        /// boxList is the JSON array of the basket's boxes ({"boxId", "quantity"} each).
        /// </summary>
        public static Task<List<NearestStore>> GetClicknCollectStores(string boxList, string latitude, string longitude)
        {
            return WebApi.Post<List<NearestStore>>("stores/clickandcollect", new { Boxes = JArray.Parse(boxList), Latitude = latitude, Longitude = longitude });
        }
    }

    /// <summary>
    /// A box's stock in each store.
    /// </summary>
    public static class StoreStockRepository
    {
        public static Task<List<StockDetailEntities>> GetProductStockInStore(string boxId)
        {
            return WebApi.Get<List<StockDetailEntities>>("boxes/" + System.Uri.EscapeDataString(boxId) + "/stock");
        }
    }

    /// <summary>
    /// The recycle choices and charities of a trade-in.
    /// </summary>
    public static class CheckoutRepository
    {
        public static Task<List<RecycleOption>> GetRecycleOptions()
        {
            return WebApi.Get<List<RecycleOption>>("checkout/recycleoptions");
        }

        public static Task<List<Charity>> GetCharityList()
        {
            return WebApi.Get<List<Charity>>("checkout/charities");
        }
    }

    /// <summary>
    /// Sign-up and e-mail checks, the lists a member chooses from, and the short details of
    /// basket boxes.
    /// </summary>
    public static class UserRepository
    {
        public static Task<RegisterUserRootResponse> RegisterNewUser(Member member, string password)
        {
            member.Password = password;
            return WebApi.Post<RegisterUserRootResponse>("members", member);
        }

        /// <summary>
        /// Signs a member in with the checked password: the member, or 1240 (wrong e-mail or
        /// password), the e-mail followed by 1202 (not verified), 14xx (reCAPTCHA or GDPR).
        /// </summary>
        public static Task<Member> Login(string email, string password, int acceptAgreement, string reCaptchaToken)
        {
            return WebApi.Post<Member>("members/login", new { Email = email, Password = password, AcceptAgreement = acceptAgreement, ReCaptchaToken = reCaptchaToken });
        }

        public static Task<List<Timezone>> GetTimeZones()
        {
            return WebApi.Get<List<Timezone>>("members/timezones");
        }

        /// <summary>
        /// Sends the member (by e-mail or member id) a link with a token: to verify the e-mail or
        /// to set a new password.
        /// </summary>
        public static Task<bool> SendEmailToken(string emailOrMemberId, string reCaptchaToken = null)
        {
            return WebApi.Post<bool>("members/emailtoken", new { EmailOrMemberId = emailOrMemberId, ReCaptchaToken = reCaptchaToken });
        }

        /// <summary>
        /// Sends the member of an e-mail a link to set a new password: true, or 1004 when no
        /// member has that e-mail.
        /// </summary>
        public static Task<bool> ForgotPassword(string email)
        {
            return WebApi.Post<bool>("members/forgotpassword", new { Email = email });
        }

        public static Task<bool> ValidateEmail(string token, int withId = 0)
        {
            return WebApi.Post<bool>("members/validateemail", new { Token = token, WithId = withId });
        }

        public static Task<List<BasketShortItem>> getBoxesShortDetails(List<string> boxIds)
        {
            return WebApi.Post<List<BasketShortItem>>("boxes/short", boxIds);
        }
    }

    /// <summary>
    /// The answer of a sign-up: Response.MemberId.
    /// </summary>
    public class RegisterUserRootResponse
    {
        public RegisterUserResponse Response { get; set; }
    }

    public class RegisterUserResponse
    {
        public int MemberId { get; set; }
    }
}

namespace RalriLin.RepositoriesV1.User
{
    /// <summary>
    /// The titles a member can choose.
    /// </summary>
    public static class UserRepository
    {
        public static Task<List<UserTitle>> GetTitleList()
        {
            return WebApi.Get<List<UserTitle>>("members/titles");
        }
    }
}

namespace RalriLin.RepositoriesV1.Stock
{
    /// <summary>
    /// The stores near a point that have a box, and click &amp; collect requests for a box.
    /// </summary>
    public static class StockRepository
    {
        public static Task<List<NearestStoresByBoxId>> GetNearestStoresByBoxID(string latitude, string longitude, string boxId)
        {
            return WebApi.Get<List<NearestStoresByBoxId>>("boxes/" + System.Uri.EscapeDataString(boxId) + "/nearest?" + WebApi.Query(("lat", latitude), ("lng", longitude)));
        }

        /// <summary>
        /// Asks a store to keep a box for collection; returns the collection's id (0: none made).
        /// </summary>
        public static Task<int> sendClicknCollectDetails(string reCaptchaToken, int memberId, string contactNo, string email, int storeId, string boxId)
        {
            return WebApi.Post<int>("clickandcollect", new { ReCaptchaToken = reCaptchaToken, MemberId = memberId, ContactNo = contactNo, Email = email, StoreId = storeId, BoxId = boxId });
        }
    }
}

namespace RalriLin.RepositoriesV1.Checkout
{
    /// <summary>
    /// The payment methods of an order kind and the bitcoin rate.
    /// </summary>
    public static class CheckoutRepository
    {
        public static Task<List<PaymentMethod>> GetPaymentMethods(int platformId, EnumOrderType orderType)
        {
            return WebApi.Get<List<PaymentMethod>>("checkout/paymentmethods?" + WebApi.Query(("platformId", platformId), ("orderType", (int)orderType)));
        }

        public static Task<decimal> GetBitcoinExchangeRate()
        {
            return WebApi.Get<decimal>("checkout/bitcoinrate");
        }
    }
}

namespace RalriLin.RepositoriesV1.Content
{
    /// <summary>
    /// The CMS texts, the blog, the press clippings, the franchise enquiry and messages to
    /// customer support.
    /// </summary>
    public static class ContentRepository
    {
        /// <summary>
        /// The texts of the keys that have one (null when none has).
        /// </summary>
        public static async Task<List<RalriLin.EntitiesV1.Content.Content>> GetContent(List<string> keys, int category = (int)ContentCategory.App)
        {
            var contents = await WebApi.Post<List<RalriLin.EntitiesV1.Content.Content>>("content", new { Keys = keys, Category = category });
            return contents != null && contents.Count > 0 ? contents : null;
        }

        public static Task<BlogFeedData> GetBlogFeeds(int page, int count)
        {
            return WebApi.Get<BlogFeedData>("blog?" + WebApi.Query(("page", page), ("count", count)));
        }

        public static Task<List<BlogFeed>> GetBlogDetails(string blogId)
        {
            return WebApi.Get<List<BlogFeed>>("blog/" + System.Uri.EscapeDataString(blogId));
        }

        public static Task<List<PressFeed>> GetPressClippings(int page, int count)
        {
            return WebApi.Get<List<PressFeed>>("press?" + WebApi.Query(("page", page), ("count", count)));
        }

        public static Task<PressFeed> GetPressClippingDetails(string clipId)
        {
            return WebApi.Get<PressFeed>("press/" + System.Uri.EscapeDataString(clipId));
        }

        public static Task<List<StoresCount>> GetStoresCount()
        {
            return WebApi.Get<List<StoresCount>>("franchise/storescount");
        }

        public static Task<List<HearFrom>> GetHearFrom()
        {
            return WebApi.Get<List<HearFrom>>("franchise/hearfrom");
        }

        public static Task<bool> SendFranchiseEnquiryAndroid(FranchiseFormRequest request)
        {
            return WebApi.Post<bool>("franchise/enquiry", request);
        }

        /// <summary>
        /// A message to customer support.
        /// </summary>
        public static Task<bool> SendMessage(string name, string email, int topicId, string phone, string orderNumber, bool isOnlineOrder,
            bool isSellYourItem, bool isAttachment, string subject, string message)
        {
            return WebApi.Post<bool>("support/messages", new
            {
                Name = name,
                Email = email,
                TopicId = topicId,
                Phone = phone,
                OrderNumber = orderNumber,
                IsOnlineOrder = isOnlineOrder,
                IsSellYourItem = isSellYourItem,
                IsAttachment = isAttachment,
                Subject = subject,
                Message = message
            });
        }
    }
}

namespace RalriLin.RepositoriesV1.Settings
{
    /// <summary>
    /// The app's settings before sign-in.
    /// </summary>
    public static class SettingRepository
    {
        public static Task<PreLoginSettings> GetPreLoginSettings(int platformId, string appVersionCode, string environment)
        {
            return WebApi.Get<PreLoginSettings>("settings/prelogin?" + WebApi.Query(("platformId", platformId), ("appVersion", appVersionCode), ("environment", environment)));
        }
    }
}

namespace RalriLin
{
    /// <summary>
    /// The address finder: choices for a text (to open further with Find, or to Retrieve), and
    /// the address of a chosen id. The key is the app's finder key.
    /// </summary>
    public static class PCARepository
    {
        public static Task<PCAAddressChoiceRootResponse> PCAFindAddress(string key, string language, string text, string lastId, string iso3Country)
        {
            return WebApi.Get<PCAAddressChoiceRootResponse>("addresses/find?" + WebApi.Query(("key", key), ("lang", language), ("text", text), ("lastId", lastId), ("country", iso3Country)));
        }

        public static Task<PCAAddressRootResponse> PCAFindAddress(string key, string id)
        {
            return WebApi.Get<PCAAddressRootResponse>("addresses/retrieve?" + WebApi.Query(("key", key), ("id", id)));
        }
    }
}

namespace RalriLin.OAuth
{
    /// <summary>
    /// The shop's sign-in service: a token for a member's e-mail and password, and a renewed
    /// token for a refresh token (null when it is refused).
    /// </summary>
    public static class OAuthRepository
    {
        public static Task<TokenDetails> GetNewAccessToken(string userName, string password, string clientId, string clientSecret, string grantType)
        {
            return WebApi.Post<TokenDetails>("oauth/token", new { username = userName, password, client_id = clientId, client_secret = clientSecret, grant_type = grantType });
        }

        public static async Task<TokenDetails> RefreshAccessToken(string refreshToken, string clientId, string clientSecret, string grantType)
        {
            try
            {
                return await WebApi.Post<TokenDetails>("oauth/token", new { refresh_token = refreshToken, client_id = clientId, client_secret = clientSecret, grant_type = grantType });
            }
            catch (System.ApplicationException)
            {
                return null;
            }
        }
    }
}
