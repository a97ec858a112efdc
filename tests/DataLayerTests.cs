using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using IxtaLia.Api;
using Newtonsoft.Json.Linq;
using RalriLin;
using RalriLin.Common;
using RalriLin.Entities;
using RalriLin.OAuth;
using RalriLin.RepositoriesV1;
using Xunit;

namespace IxtaLia.Tests
{
    /// <summary>
    /// The rules the data layer's callers rest on, against the web API stand-in: the country
    /// picks the data, a server error, an unreachable server and an expired token reach the
    /// caller as they expect, and a member's call carries the member's token.
    /// </summary>
    public class DataLayerTests : IClassFixture<DataLayerTests.Server>
    {
        /// <summary>
        /// The shop's stand-in, the data layer pointed at it through its one setting.
        /// </summary>
        public class Server
        {
            public readonly string Url = TestShop.Url;
        }

        /// <summary>
        /// The member's token as the app's OAuthManager gets it: a new one for the e-mail and
        /// password, a renewed one for its refresh token.
        /// </summary>
        class MemberTokens : IAccessTokenSource
        {
            readonly string email, password;
            TokenDetails token;
            public int Refreshes;

            public MemberTokens(string email, string password)
            {
                this.email = email;
                this.password = password;
            }

            public async Task<string> GetAccessToken()
            {
                token = token ?? await OAuthRepository.GetNewAccessToken(email, password, "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET", "password");
                return token.AccessToken;
            }

            public async Task<string> RefreshAccessToken()
            {
                Refreshes++;
                token = await OAuthRepository.RefreshAccessToken(token.RefreshToken, "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET", "refresh_token");
                return token.AccessToken;
            }
        }

        readonly Server server;

        public DataLayerTests(Server server)
        {
            this.server = server;
            CountryInformation.SetCountry("UK");
        }

        [Fact]
        public async Task TheCountryPicksTheDataTheServerAnswersWith()
        {
            Assert.Equal(server.Url + "uk/", Constants.WSS2V3IPAddress);
            Assert.DoesNotContain(await StoreRepository.GetAllStores(), s => s.StoreName.StartsWith("Madrid"));

            CountryInformation.SetCountry("ES");
            Assert.All(await StoreRepository.GetAllStores(), s => Assert.StartsWith("Madrid", s.StoreName));
        }

        [Fact]
        public async Task AServerErrorReachesTheCallerWithItsMessageAndCode()
        {
            var noResults = await Assert.ThrowsAsync<ApplicationException>(() =>
                SearchRepository.SearchBoxes("no such box", new System.Collections.Generic.List<int> { 1 }, 0, false, false, new System.Collections.Generic.List<int> { -1 }, 0, 0, 1, 20));
            Assert.Contains("1043", noResults.Message);

            // A code the app words itself arrives as that wording, which the caller compares.
            var tokens = new MemberTokens("alice@mail.example", "secret1");
            var saved = await Assert.ThrowsAsync<ApplicationException>(() =>
                MemberTasks.Perform("AddToFavouriteBoxes", new { BoxId = "[\"SPIX7A128B\"]", UserId = 1001 }, tokens));
            Assert.Equal(Constants.GetCustomErrorMessage("FAVOURITE1199"), saved.Message);

            // A wrong password is 1240; an unverified member's e-mail comes just before 1202, as
            // the sign-in screen cuts it off the message.
            var wrong = await Assert.ThrowsAsync<ApplicationException>(() => OAuthRepository.GetNewAccessToken("dan@mail.example", "wrong", "id", "secret", "password"));
            Assert.Contains("1240", wrong.Message);
            var unverified = await Assert.ThrowsAsync<ApplicationException>(() => OAuthRepository.GetNewAccessToken("dan@mail.example", "secret4", "id", "secret", "password"));
            Assert.Equal("dan@mail.example1202", unverified.Message);
        }

        [Fact]
        public async Task AnUnreachableServerIsAWebException()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Constants.WSS2V3IPAddress = "http://127.0.0.1:" + port + "/uk/";

            await Assert.ThrowsAsync<WebException>(() => StoreRepository.GetAllStores());
            Assert.False(await PingInternet.PingNet());
        }

        [Fact]
        public async Task AMemberCallCarriesTheMembersToken()
        {
            var member = (Member)await MemberTasks.Perform("GetMemberDetails", 1002, new MemberTokens("ben@mail.example", "secret2"));
            Assert.Equal(1002, member.MemberId);
            Assert.Null(member.Password);

            // Without the member's token the server refuses the call.
            var refused = await Assert.ThrowsAsync<ApplicationException>(() => WebApi.Post<Member>("member/GetMemberDetails", 1002));
            Assert.Contains("1003", refused.Message);
        }

        [Fact]
        public async Task AnExpiredTokenIsRenewedOnceAndTheCallMadeAgain()
        {
            var tokens = new MemberTokens("ben@mail.example", "secret2");
            await MemberTasks.Perform("GetMemberDetails", 1002, tokens);
            using (var client = new HttpClient())
            {
                (await client.PostAsync(server.Url + "uk/test/tokens/expire", null)).EnsureSuccessStatusCode();
            }

            var orders = (RalriLin.Messages.OrderTracking.MemberOrderData)await MemberTasks.Perform("GetMemberOrders",
                JObject.FromObject(new { MemberId = 1002, FirstRecord = 1, OrderCount = 10, Mode = 2, TrackingStatus = "" }), tokens);
            Assert.Equal(1, tokens.Refreshes);
            Assert.Empty(orders.WesellOrders);
        }
    }
}
