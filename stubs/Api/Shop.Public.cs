using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RalriLin.Constants;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Boxes;
using RalriLin.EntitiesV1.Members;
using RalriLin.Messages;

namespace IxtaLia.Api
{
    /// <summary>
    /// What anyone may ask: the search, and signing up and in.
    /// </summary>
    public partial class Shop
    {
        /// <summary>
        /// The boxes matching the text (in the name or category, or the whole box id: a scanned
        /// barcode), categories (1: all), super-category (0: all), stock,
        /// stores (-1: all), price bounds (0: none) and chosen attribute values; the facets and
        /// price range of the matches; one page in the asked order. No match is error 1043.
        /// </summary>
        public SearchResultData Search(string country, JToken q)
        {
            string text = (string)q["Query"] ?? "";
            var categoryIds = q["CategoryIds"]?.ToObject<List<int>>()?.Where(id => id > 1).ToList() ?? new List<int>();
            int superCatId = (int?)q["SuperCatId"] ?? 0;
            var storeIds = q["StoreIds"]?.ToObject<List<int>>()?.Where(id => id > 0).ToList() ?? new List<int>();
            int minPrice = (int?)q["MinPrice"] ?? 0, maxPrice = (int?)q["MaxPrice"] ?? 0;
            // The app sends the chosen values under the attribute's id, as the facets gave it.
            var attributeNames = AttributeNames();
            var chosen = (q["Attributes"]?.ToObject<Dictionary<string, List<string>>>() ?? new Dictionary<string, List<string>>())
                .ToDictionary(a => int.TryParse(a.Key, out int id) && id >= 1 && id <= attributeNames.Count ? attributeNames[id - 1] : a.Key, a => a.Value);

            var found = seed.Boxes.Where(b =>
                    (text.Length == 0 || b.BoxName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                        || string.Equals(b.BoxId, text.Trim(), StringComparison.OrdinalIgnoreCase)
                        || CategoryOf(b).CategoryFriendlyName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (categoryIds.Count == 0 || categoryIds.Contains(b.CategoryId))
                    && (superCatId == 0 || SuperCategoryOf(b).SuperCatId == superCatId)
                    && (!((bool?)q["InStock"] ?? false) || b.EcomStock + StoreStock(b, country) > 0)
                    && (!((bool?)q["AvailableOnline"] ?? false) || b.EcomStock > 0)
                    && (storeIds.Count == 0 || storeIds.Any(id => b.Stock != null && b.Stock.TryGetValue(id, out int n) && n > 0))
                    && (minPrice == 0 || b.SellPrice >= minPrice)
                    && (maxPrice == 0 || b.SellPrice <= maxPrice)
                    && chosen.All(a => a.Value == null || a.Value.Count == 0 || (b.Attributes != null && b.Attributes.TryGetValue(a.Key, out string v) && a.Value.Contains(v))))
                .ToList();
            if (found.Count == 0)
            {
                throw new ApiError(ErrorReasonCodes.NoSearchResults, "No boxes match the search.");
            }

            bool descending = string.Equals((string)q["OrderBy"], "desc", StringComparison.OrdinalIgnoreCase);
            Func<SeedBox, object> key;
            switch (((string)q["SortBy"] ?? "").ToLowerInvariant())
            {
                case "popularity": key = b => b.Sold; break;
                case "rating": key = b => b.Rating; break;
                case "sellprice":
                case "price": key = b => b.SellPrice; break;
                default: key = b => b.BoxName; break;
            }
            var sorted = descending ? found.OrderByDescending(key) : found.OrderBy(key);
            int page = Math.Max(1, (int?)q["PageNumber"] ?? 1), size = Math.Max(1, (int?)q["PageSize"] ?? 20);
            var boxes = sorted.Skip((page - 1) * size).Take(size).Select(b => NewBox(b, country)).ToList();

            return new SearchResultData
            {
                BoxList = superCatId == 0 ? boxes : null,
                BoxesList = superCatId == 0 ? null : boxes,
                TotalRecords = found.Count,
                MinPrice = found.Min(b => b.SellPrice),
                MaxPrice = found.Max(b => b.SellPrice),
                Facets = new SearchFacets
                {
                    AttributeInfo = found.Where(b => b.Attributes != null).SelectMany(b => b.Attributes).GroupBy(a => a.Key)
                        .Select(g => new AttributeInfo
                        {
                            AttributeId = attributeNames.IndexOf(g.Key) + 1,
                            AttributeFriendlyName = g.Key,
                            AttributeValue = g.Select(a => a.Value).Distinct().ToList(),
                            AttributeValuesInfo = g.GroupBy(a => a.Value).Select(v => new AttributeValueInfo { AttributeValue = v.Key, Count = v.Count() }).ToList()
                        }).ToList(),
                    CategoryList = found.GroupBy(b => b.CategoryId)
                        .Select(g => new FacetCategory { CategoryId = g.Key, CategoryName = CategoryOf(g.First()).CategoryFriendlyName, Count = g.Count() }).ToList()
                }
            };
        }

        // The attribute names of the whole catalogue, in a fixed order: an attribute's id is its
        // place here (from 1), whatever the search found.
        List<string> AttributeNames()
        {
            return seed.Boxes.Where(b => b.Attributes != null).SelectMany(b => b.Attributes.Keys).Distinct().ToList();
        }

        public List<PredictiveSearchItem> Suggest(string text)
        {
            return seed.Boxes.Where(b => !string.IsNullOrEmpty(text) && b.BoxName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(b => b.Sold).Take(10)
                .Select(b => new PredictiveSearchItem
                {
                    BoxId = b.BoxId,
                    BoxName = b.BoxName,
                    CategoryFriendlyName = CategoryOf(b).CategoryFriendlyName,
                    SellPrice = (double)b.SellPrice,
                    CashPrice = (double)b.CashPrice,
                    ExchangePrice = (double)b.ExchangePrice
                }).ToList();
        }

        /// <summary>
        /// A page of the help centre (404 when it has none of that path).
        /// </summary>
        public string HelpDeskPage(string path)
        {
            return seed.HelpDesk != null && seed.HelpDesk.TryGetValue(path ?? "", out string page) ? page
                : throw new ApiError(ErrorReasonCodes.NotFound, "There is no help page " + path + ".", 404);
        }

        /// <summary>
        /// A page of the mobile web site: its text in the element the app keeps of the page (a blog
        /// post's, or any other page's). Paths are matched whatever their case.
        /// </summary>
        public string MobilePage(string country, string path)
        {
            string text = seed.MobileSite.TryGetValue(country, out var pages) ? pages.FirstOrDefault(p => string.Equals(p.Key, path, StringComparison.OrdinalIgnoreCase)).Value : null;
            return text != null ? "<html><body><div class=\"" + (path.Contains("blogDetails") ? "blogpageCexblogdetails" : "otherpageContent") + "\"><p>" + System.Net.WebUtility.HtmlEncode(text) + "</p></div></body></html>"
                : throw new ApiError(ErrorReasonCodes.NotFound, "There is no page " + path + ".", 404);
        }

        /// <summary>
        /// The stores near a point that have the box in stock.
        /// </summary>
        public List<NearestStoresByBoxId> NearestWithBox(string country, string boxId, string latitude, string longitude)
        {
            var box = Box(boxId);
            return Nearest(country, latitude, longitude, s => box.Stock != null && box.Stock.TryGetValue(s.StoreId, out int n) && n > 0)
                .Select(x => new NearestStoresByBoxId
                {
                    StoreId = x.Store.StoreId,
                    StoreName = x.Store.StoreName,
                    Distance = x.Distance,
                    StoreImageUrls = x.Store.StoreImageUrls,
                    QuantityOnHand = box.Stock[x.Store.StoreId],
                    IsAvailableForCollection = true,
                    IsAvailableForCollectionBeta = true
                }).ToList();
        }

        public List<StockDetailEntities> StockInStores(string country, string boxId)
        {
            var box = Box(boxId);
            return Stores(country).Where(s => box.Stock != null && box.Stock.ContainsKey(s.StoreId))
                .Select(s => new StockDetailEntities
                {
                    StoreId = s.StoreId,
                    StoreName = s.StoreName,
                    QuantityOnHand = box.Stock[s.StoreId].ToString(),
                    Latitude = s.Latitude,
                    Longitude = s.Longitude,
                    IsAvailableForCollection = box.Stock[s.StoreId] > 0,
                    // The app reads it as the number that may be reserved (0: none).
                    IsAvailableForCollectionBeta = box.Stock[s.StoreId].ToString()
                }).ToList();
        }

        /// <summary>
        /// Keeps a box in a store for a member to collect: the collection's id, or 0 when the
        /// store has none.
        /// </summary>
        public int KeepForCollection(JToken q)
        {
            var box = Box((string)q["BoxId"]);
            int storeId = (int)q["StoreId"];
            Store(storeId);
            if (box.Stock == null || !box.Stock.TryGetValue(storeId, out int n) || n == 0)
            {
                return 0;
            }
            box.Stock[storeId] = n - 1;
            return nextCollectionId++;
        }

        // ---- members ----

        SeedMember MemberByEmail(string email) => seed.Members.FirstOrDefault(m => string.Equals(m.Email, email, StringComparison.OrdinalIgnoreCase));

        static RalriLin.Member Public(SeedMember member)
        {
            var copy = Newtonsoft.Json.JsonConvert.DeserializeObject<RalriLin.Member>(Newtonsoft.Json.JsonConvert.SerializeObject(member));
            copy.Password = null;
            return copy;
        }

        /// <summary>
        /// A new member: the e-mail must be new (1202) and of a real domain (1240), the agreement
        /// accepted (1214); the title is the one of their TitleId. With sign-up verification on in
        /// the country, the member is sent a link and verifies the e-mail first.
        /// </summary>
        public int Register(JToken q, string country)
        {
            var member = q.ToObject<SeedMember>();
            if (string.IsNullOrEmpty(member.Email) || !member.Email.Contains("@") || member.Email.EndsWith(".invalid", StringComparison.OrdinalIgnoreCase))
            {
                throw new ApiError(ErrorReasonCodes.LoginFailed, "This e-mail address cannot be used.");
            }
            if (MemberByEmail(member.Email) != null)
            {
                throw new ApiError(ErrorReasonCodes.EmailExistsOrUnverified, "This e-mail address is already registered.");
            }
            if (member.AcceptAgreement != 1)
            {
                throw new ApiError(ErrorReasonCodes.GdprConsentMissing, "The terms must be accepted.");
            }
            if (string.IsNullOrEmpty(member.Password) || member.Password.Length < 6)
            {
                throw new ApiError(ErrorReasonCodes.InvalidRequest, "The password must have at least 6 characters.");
            }
            if (member.Timezone != null)
            {
                SetTimezone(member, member.Timezone);
            }
            member.Title = seed.Titles.FirstOrDefault(t => t.TitleId == member.TitleId)?.TitleName;
            member.MemberId = seed.Members.Max(m => m.MemberId) + 1;
            member.Verified = !PreLoginSettings(country).IsSignUpEmailVerificationEnabled;
            seed.Members.Add(member);
            if (!member.Verified)
            {
                emailTokens[Guid.NewGuid().ToString("N")] = member;
            }
            alerts[member.MemberId] = new List<Alert>();
            return member.MemberId;
        }

        /// <summary>
        /// The member of an e-mail and password (1240 when they do not match); an unverified
        /// member gets 1202 after their e-mail.
        /// </summary>
        public SeedMember SignIn(string email, string password)
        {
            var member = MemberByEmail(email);
            if (member == null || member.Cancelled || member.Password != password)
            {
                throw new ApiError(ErrorReasonCodes.LoginFailed, "The e-mail address or password is wrong.");
            }
            if (!member.Verified)
            {
                throw new ApiError(ErrorReasonCodes.EmailExistsOrUnverified, member.Email + ErrorReasonCodes.EmailExistsOrUnverified);
            }
            return member;
        }

        public RalriLin.Member Login(JToken q) => Public(SignIn((string)q["Email"], (string)q["Password"]));

        RalriLin.Entities.TokenDetails Issue(SeedMember member)
        {
            var token = new Token { Member = member, Refresh = Guid.NewGuid().ToString("N") };
            string access = Guid.NewGuid().ToString("N");
            tokens[access] = token;
            return new RalriLin.Entities.TokenDetails { TokenType = "bearer", AccessToken = access, ExpiresIn = 3600, RefreshToken = token.Refresh, Scope = "member" };
        }

        /// <summary>
        /// A token for a member's e-mail and password (grant "password"), or a new one for a
        /// refresh token (grant "refresh_token"), which ends the old one.
        /// </summary>
        public RalriLin.Entities.TokenDetails TokenFor(JToken q)
        {
            if ((string)q["grant_type"] == "refresh_token")
            {
                var old = tokens.FirstOrDefault(t => t.Value.Refresh != null && t.Value.Refresh == (string)q["refresh_token"]);
                if (old.Value == null)
                {
                    throw new ApiError(ErrorReasonCodes.Unauthorised, "The refresh token is not known.", 401);
                }
                tokens.Remove(old.Key);
                return Issue(old.Value.Member);
            }
            return Issue(SignIn((string)q["username"], (string)q["password"]));
        }

        /// <summary>
        /// The member whose access token this is: 401 with TOKEN401 when it has expired.
        /// </summary>
        public SeedMember MemberOfToken(string accessToken)
        {
            if (accessToken == null || !tokens.TryGetValue(accessToken, out Token token))
            {
                throw new ApiError(ErrorReasonCodes.Unauthorised, "Sign in first.", 401);
            }
            if (token.Expired)
            {
                throw new ApiError(ErrorReasonCodes.AccessTokenExpired, "The access token has expired.", 401);
            }
            return token.Member;
        }

        public void ExpireTokens()
        {
            foreach (var token in tokens.Values)
            {
                token.Expired = true;
            }
        }

        /// <summary>
        /// Ends the renewal of the member's tokens: their refresh tokens go, the access tokens
        /// serve until they expire (the app revokes, then goes on with the token it has).
        /// </summary>
        void RevokeRefresh(SeedMember member)
        {
            foreach (var token in tokens.Values.Where(t => t.Member == member))
            {
                token.Refresh = null;
            }
        }

        void Revoke(SeedMember member)
        {
            foreach (var key in tokens.Where(t => t.Value.Member == member).Select(t => t.Key).ToList())
            {
                tokens.Remove(key);
            }
        }

        /// <summary>
        /// Sends a member (by e-mail or member id) a link token, kept until it is used.
        /// </summary>
        public bool SendEmailToken(JToken q)
        {
            string who = (string)q["EmailOrMemberId"];
            var member = int.TryParse(who, out int id) ? seed.Members.FirstOrDefault(m => m.MemberId == id) : MemberByEmail(who);
            if (member == null)
            {
                throw new ApiError(ErrorReasonCodes.NotFound, "There is no member " + who + ".", 404);
            }
            emailTokens[Guid.NewGuid().ToString("N")] = member;
            return true;
        }

        /// <summary>
        /// Sends the member of an e-mail a link token to set a new password.
        /// </summary>
        public bool ForgotPassword(string email)
        {
            var member = MemberByEmail(email);
            if (member == null || member.Cancelled)
            {
                throw new ApiError(ErrorReasonCodes.NotFound, "There is no member with the e-mail address " + email + ".", 404);
            }
            emailTokens[Guid.NewGuid().ToString("N")] = member;
            return true;
        }

        /// <summary>
        /// The token of the last link sent to a member (what the e-mail would carry).
        /// </summary>
        public string LastEmailToken(string email) => emailTokens.LastOrDefault(t => string.Equals(t.Value.Email, email, StringComparison.OrdinalIgnoreCase)).Key;

        public bool ValidateEmail(JToken q)
        {
            string token = (string)q["Token"];
            if (token == null || !emailTokens.TryGetValue(token, out SeedMember member))
            {
                throw new ApiError(ErrorReasonCodes.EmailLinkInvalid, "This link is not valid.");
            }
            emailTokens.Remove(token);
            if (member.Verified && member.NewEmail == null)
            {
                throw new ApiError(ErrorReasonCodes.AccountAlreadyActive, "This account is already active.");
            }
            member.Verified = true;
            if (member.NewEmail != null)
            {
                member.Email = member.NewEmail;
                member.NewEmail = null;
            }
            return true;
        }
    }
}
