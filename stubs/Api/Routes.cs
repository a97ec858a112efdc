/*
 * Maps each data-layer call to an ASP.NET Core minimal-API route under "/{cc}/". Each route
 * answers from the shop's seed data or from the Shop's methods. Get and Post pass their work to
 * Handle. Handle builds a Call, reading the JSON body only for POST, and runs the work through
 * shop.Locked. It writes the result as JSON with status 200, or writes an ApiError's code and
 * message with that error's status. Page and Redirect turn an ApiError into a short HTML page
 * instead. Other exceptions, such as a route or query value that int.Parse rejects, are not caught
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using RalriLin.Constants;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Boxes.BoxLists;
using RalriLin.EntitiesV1.Content;
using RalriLin.EntitiesV1.Stores;
using RalriLin.Messages.Stores;
using RalriLin.Repositories;
using RalriLin.RepositoriesV1;

namespace IxtaLia.Api
{
    /// <summary>
    /// One route for each call of the data layer, under the country's path (/uk/..., /es/...).
    /// </summary>
    static class Routes
    {
        public static void Map(WebApplication app, Shop shop)
        {
            Seed seed = shop.Seed;

            void Get(string path, Func<Call, object> work) => app.MapGet("/{cc}/" + path, (HttpContext c) => Handle(c, shop, work));
            void Post(string path, Func<Call, object> work) => app.MapPost("/{cc}/" + path, (HttpContext c) => Handle(c, shop, work));

            Get("ping", c => true);

            // Home, catalogue and search.
            Get("home/banners", c => seed.Banners);
            Get("home/boxes", c =>
            {
                var type = Enum.Parse<HomeScreenDataType>(c.Query("type") ?? "Normal");
                IEnumerable<SeedBox> boxes = type == HomeScreenDataType.TopSellers ? seed.Boxes.OrderByDescending(b => b.Sold)
                    : type == HomeScreenDataType.MostWanted ? seed.Boxes.OrderByDescending(b => b.Rating)
                    : seed.Boxes.Where(b => b.Hot);
                return new HomeScreenRootResposne { Response = new HomeScreenData { HomeData = new HomeScreenDataResponse { BoxList = boxes.Take(10).Select(b => shop.NewBox(b, c.Country)).ToList() } } };
            });
            Get("categories/super", c => new SuperCategoryListRootResposne { Response = new SuperCategoryListResponse { SuperCatData = new SuperCategoryData { SuperCategoryList = seed.SuperCategories } } });
            Get("categories/productlines", c =>
            {
                var ids = c.Ids("superCatIds");
                return new ProductLineRootResposne { Response = new ProductLineResponse { ProdLineData = new ProductLineData { ProductLineList = seed.ProductLines.Where(p => ids.Contains(p.SuperCatId)).ToList() } } };
            });
            Get("categories", c =>
            {
                var ids = c.Ids("productLineIds");
                var categories = seed.Categories.Where(x => ids.Contains(x.ProductLineId))
                    .Select(x => new Category { CategoryId = x.CategoryId, CategoryFriendlyName = x.CategoryFriendlyName, ProductLineId = x.ProductLineId, SuperCatId = x.SuperCatId, TotalBoxes = seed.Boxes.Count(b => b.CategoryId == x.CategoryId) });
                return new CategoryListRootResponse { Response = new CategoryListResponse { CatData = new CategoryData { CategoryList = categories.ToList() } } };
            });
            Post("boxes/search", c => shop.Search(c.Country, c.Body));
            Get("boxes/suggest", c => shop.Suggest(c.Query("q")));
            Post("boxes/pricerequest", c => shop.BoxOf((string)c.Body["BoxId"]) != null && ((string)c.Body["Email"] ?? "").Contains("@"));
            Post("boxes/short", c => c.Body.Select(id => shop.ShortItem(shop.BoxOf((string)id), c.Country)).ToList());
            Get("boxes/{id}/stock", c => shop.StockInStores(c.Country, c.Route("id")));
            Get("boxes/{id}/nearest", c => shop.NearestWithBox(c.Country, c.Route("id"), c.Query("lat"), c.Query("lng")));
            Post("clickandcollect", c => shop.KeepForCollection(c.Body));

            // Stores.
            Get("stores", c => shop.Stores(c.Country).Select(shop.ListedStore).ToList());
            Get("stores/dropngo", c => shop.Stores(c.Country).Where(s => s.DropNGo).Select(shop.ListedStore).ToList());
            Get("stores/nearest", c => shop.Nearest(c.Country, c.Query("lat"), c.Query("lng")).Select(x => shop.NearestStore(x.Store, x.Distance)).ToList());
            Get("stores/{id}", c => new StoreDetailsData { Store = shop.StoreOf(int.Parse(c.Route("id"))) });
            Post("stores/clickandcollect", c =>
            {
                // The basket's box ids (the app sends them as a list of ids), or boxes with their quantity.
                var wanted = c.Body["Boxes"].Select(b => b.Type == Newtonsoft.Json.Linq.JTokenType.String ? (BoxId: (string)b, Quantity: 1) : (BoxId: (string)b["boxId"], Quantity: (int?)b["quantity"] ?? 1)).ToList();
                return shop.Nearest(c.Country, (string)c.Body["Latitude"], (string)c.Body["Longitude"]).Select(x =>
                {
                    var store = shop.NearestStore(x.Store, x.Distance);
                    store.CollectionStock = wanted.Select(w => new CollectionStock { BoxId = w.BoxId, CollectionQuantity = Math.Min(w.Quantity, shop.StockOf(w.BoxId, x.Store.StoreId)) }).ToArray();
                    return store;
                }).Where(s => s.CollectionStock.Any(cs => cs.CollectionQuantity > 0)).ToList();
            });

            // Content.
            Post("content", c => c.Body["Keys"].Select(k => (string)k).Where(k => seed.Content.ContainsKey(k)).Select(k => new Content { contentKey = k, content = seed.Content[k] }).ToList());
            Get("blog", c =>
            {
                int skip = Math.Max(1, c.Int("page")) - 1, count = c.Int("count");
                return new BlogFeedData { Posts = seed.Blog.Skip(skip).Take(count).Select(p => new BlogFeed { Id = p.Id, Title = p.Title, LargeImage = p.LargeImage, PublishedDate = p.PublishedDate }).ToList(), HasMore = skip + count < seed.Blog.Count ? 1 : 0 };
            });
            Get("blog/{id}", c => seed.Blog.Where(p => p.Id == c.Route("id")).ToList());
            Get("press", c => seed.Press.Skip(Math.Max(1, c.Int("page")) - 1).Take(c.Int("count")).ToList());
            Get("press/{id}", c => seed.Press.FirstOrDefault(p => p.Id == c.Route("id")) ?? throw new ApiError(ErrorReasonCodes.NotFound, "There is no clipping " + c.Route("id") + ".", 404));
            Get("franchise/storescount", c => seed.StoresCount);
            Get("franchise/hearfrom", c => seed.HearFrom);
            Post("franchise/enquiry", c => Filled(c.Body, "FirstName", "Surname", "Email") && string.Equals((string)c.Body["Email"], (string)c.Body["RetypeEmail"], StringComparison.OrdinalIgnoreCase));
            Post("support/messages", c => Filled(c.Body, "Name", "Email", "Message"));
            Get("addresses/find", c => new PCAAddressChoiceRootResponse
            {
                PCAAddressChoiceList = seed.Addresses.Where(a => a.PostalCode.Replace(" ", "").StartsWith((c.Query("text") ?? "").Replace(" ", ""), StringComparison.OrdinalIgnoreCase))
                    .Select(a => new RalriLin.PCAAddressChoice { Id = a.Id, Text = a.Line1, Next = "Retrieve", Description = a.City + " " + a.PostalCode }).ToList()
            });
            Get("addresses/retrieve", c => new PCAAddressRootResponse { PCAAddressList = seed.Addresses.Where(a => a.Id == c.Query("id")).Select(a => new PCAAddress { Line1 = a.Line1, Line2 = a.Line2, City = a.City, County = a.County, PostalCode = a.PostalCode }).ToList() });

            // Settings and checkout lists.
            Get("settings/prelogin", c =>
            {
                // A country with the help centre on has this stand-in's pages of it.
                var settings = shop.PreLoginSettings(c.Country);
                if (settings.IsFreshDeskSupportEnabled)
                {
                    settings.freshdeskSupportUrl = c.BaseUrl + c.Country + "/helpdesk/";
                }
                return settings;
            });
            Get("checkout/paymentmethods", c => seed.PaymentMethods[c.Int("orderType") == (int)EnumOrderType.WeSell ? "sale" : "tradein"]);
            Get("checkout/bitcoinrate", c => seed.BitcoinRate);
            Get("checkout/recycleoptions", c => seed.RecycleOptions);
            Get("checkout/charities", c => seed.Charities);

            // Members and their sign-in.
            Post("members", c => new RegisterUserRootResponse { Response = new RegisterUserResponse { MemberId = shop.Register(c.Body, c.Country) } });
            Post("members/login", c => shop.Login(c.Body));
            Get("members/titles", c => seed.Titles);
            Get("members/timezones", c => seed.Timezones);
            Post("members/emailtoken", c => shop.SendEmailToken(c.Body));
            Post("members/forgotpassword", c => shop.ForgotPassword((string)c.Body["Email"]));
            Post("members/validateemail", c => shop.ValidateEmail(c.Body));
            Post("oauth/token", c => shop.TokenFor(c.Body));
            Post("member/{task}", c => shop.MemberTask(c.Route("task"), shop.MemberOfToken(c.AccessToken), c.Body, c.Country, c.BaseUrl));

            // The payment, help centre, mobile web site and reCAPTCHA pages, and what only a test may do.
            app.MapGet("/{cc}/pay/hpp", (HttpContext c) => Page(c, shop, () => shop.PayPage(int.Parse(c.Request.Query["order"]), c.Request.QueryString.Value)));
            app.MapGet("/{cc}/pay/hpp/result", (HttpContext c) => Redirect(c, shop, () => shop.CardResult(int.Parse(c.Request.Query["order"]), c.Request.Query["successURL"], c.Request.Query["failureURL"])));
            app.MapPost("/{cc}/pay/barclays", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                await Page(c, shop, () => shop.BarclaysPage(form.ToDictionary(f => f.Key, f => f.Value.ToString())));
            });
            app.MapGet("/{cc}/pay/barclays/result", (HttpContext c) => Redirect(c, shop, () => shop.BarclaysResult(int.Parse(c.Request.Query["merchantReference"]), c.Request.Query["resURL"])));
            app.MapGet("/{cc}/pay/paypal", (HttpContext c) => Page(c, shop, () => shop.PaypalPage(c.Request.Query["token"])));
            app.MapGet("/{cc}/pay/paypal/approve", (HttpContext c) => Redirect(c, shop, () => shop.PaypalApprove(c.Request.Query["token"])));
            app.MapGet("/{cc}/helpdesk/{*page}", (HttpContext c) => Page(c, shop, () => shop.HelpDeskPage((string)c.Request.RouteValues["page"])));
            app.MapGet("/m/{cc}/{*page}", (HttpContext c) => Page(c, shop, () => shop.MobilePage(((string)c.Request.RouteValues["cc"]).ToLowerInvariant(), (string)c.Request.RouteValues["page"] ?? "")));
            // The page only holds a fresh random token in the element with id "token", with no
            // reCAPTCHA challenge served.
            app.MapGet("/{cc}/recaptcha", (HttpContext c) => Page(c, shop, () => "<html><body><p id=\"token\">recaptcha-" + Guid.NewGuid().ToString("N") + "</p></body></html>"));
            Post("test/orders/{order}/paid", c => shop.MarkPaid(int.Parse(c.Route("order"))));
            Post("test/paypal/{token}/paid", c => shop.MarkPaypalPaid(c.Route("token")));
            Post("test/tokens/expire", c =>
            {
                shop.ExpireTokens();
                return true;
            });
            Get("test/emailtoken", c => shop.LastEmailToken(c.Query("email")));
        }

        static bool Filled(JToken body, params string[] names) => names.All(n => !string.IsNullOrWhiteSpace((string)body[n]));

        static async Task Handle(HttpContext context, Shop shop, Func<Call, object> work)
        {
            var call = new Call(context, context.Request.Method == "POST" ? await Json.Body(context.Request) : null);
            try
            {
                object result = shop.Locked(() => work(call));
                await Json.Write(context, 200, result);
            }
            catch (ApiError e)
            {
                await Json.Write(context, e.Status, new { ErrorCode = e.Code, e.Message });
            }
        }

        static async Task Redirect(HttpContext context, Shop shop, Func<string> location)
        {
            try
            {
                context.Response.Redirect(shop.Locked(location));
            }
            catch (ApiError e)
            {
                context.Response.StatusCode = e.Status;
                await Json.Html(context, "<html><body><p>" + e.Message + "</p></body></html>");
            }
        }

        static async Task Page(HttpContext context, Shop shop, Func<string> page)
        {
            try
            {
                await Json.Html(context, shop.Locked(page));
            }
            catch (ApiError e)
            {
                context.Response.StatusCode = e.Status;
                await Json.Html(context, "<html><body><p>" + e.Message + "</p></body></html>");
            }
        }
    }

    /// <summary>
    /// One request: its country, route values, query, body and access token.
    /// </summary>
    class Call
    {
        readonly HttpContext context;

        public Call(HttpContext context, JToken body)
        {
            this.context = context;
            Body = body;
        }

        public JToken Body { get; }

        public string Country => ((string)context.Request.RouteValues["cc"]).ToLowerInvariant();

        public string BaseUrl => context.Request.Scheme + "://" + context.Request.Host + "/";

        public string Route(string name) => (string)context.Request.RouteValues[name];

        public string Query(string name) => context.Request.Query.TryGetValue(name, out var v) ? v.ToString() : null;

        public int Int(string name) => int.TryParse(Query(name), out int n) ? n : 0;

        public List<int> Ids(string name) => (Query(name) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

        public string AccessToken
        {
            get
            {
                string header = context.Request.Headers.Authorization.ToString();
                return header.StartsWith("Bearer ") ? header.Substring(7) : null;
            }
        }
    }
}
