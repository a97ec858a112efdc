/*
 * Gets and refreshes OAuth access tokens and keeps the current one both in a static field and as
 * encrypted JSON under the preference key "tokenDetails". The static constructor sets the client
 * settings and, if unset, builds the preference helper from the application's TempActivity, so
 * that activity must exist before first use. GetAccessToken reuses a stored token unless told to
 * fetch a new one. RefreshAccessToken reads the refresh token from the static field, so a
 * successful GetAccessToken must come first.
 */
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.OAuth;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading.Tasks;
using RalriLin.Entities;

namespace IxtaLia
{
    public static class OAuthManager
    {
        /// <summary>
        /// Public and static, so code outside this class can replace the helper that every read and
        /// write here goes through.
        /// </summary>
        public static PreferenceHelper preferenceHelper;
        private static string clientId;
        private static string grantType;
        private static string clientSecret;
        private static string grantTypeToRefresh;
        private static TokenDetails token;        

        static OAuthManager()
        {
            clientId = "YOUR_CLIENT_ID";
            grantType = "password";
            clientSecret = "YOUR_CLIENT_SECRET";
            grantTypeToRefresh = "refresh_token"; 

            if (preferenceHelper == null)
            {
                preferenceHelper = PreferenceHelper.With(IxtaLialication.Current.TempActivity);
            }
        }

        /// <summary>
        /// With getNewToken false and a non-empty stored entry, the stored token is decrypted and
        /// returned as is, with no server call and no check of ExpiresIn. Otherwise the password
        /// grant is requested. Whichever token results is written back to preferences before being
        /// returned.
        /// </summary>
        public static async Task<TokenDetails> GetAccessToken(string username, string password, bool getNewToken = false)
        {
           
            if (!getNewToken)
            {
                // The emptiness test uses GetString, while the value itself is read with
                // GetDecryptedString.
                if (!string.IsNullOrEmpty(preferenceHelper.GetString("tokenDetails")))
                {
                    token = JsonConvert.DeserializeObject<TokenDetails>(preferenceHelper.GetDecryptedString("tokenDetails"));
                }
                else
                    token = null;
            }
            else
                token = null;

            if (token == null)
            {                              
                    var response = await OAuthRepository.GetNewAccessToken(username, password, clientId, clientSecret, grantType);
                    token = new TokenDetails
                    {
                        TokenType = response.TokenType,
                        AccessToken = response.AccessToken,
                        ExpiresIn = response.ExpiresIn,
                        RefreshToken = response.RefreshToken,
                        Scope = response.Scope,
                    };
                
                   
                
            }

            if (token != null)
            {
                WriteToken(token);
            } 
            return token;

        }

        /// <summary>
        /// On a non-null response, the new token is stored and also replaces the static field, so
        /// the next refresh uses the new refresh token. On a null response nothing is written and
        /// null is returned.
        /// </summary>
        public static async Task<RefreshTokenDetails> RefreshAccessToken()
        {

            var response = await OAuthRepository.RefreshAccessToken(token.RefreshToken, clientId, clientSecret, grantTypeToRefresh);
            if (response != null)
            {
                RefreshTokenDetails details = new RefreshTokenDetails()
                {
                    TokenDetails = new TokenDetails
                    {
                        TokenType = response.TokenType,
                        AccessToken = response.AccessToken,
                        ExpiresIn = response.ExpiresIn,
                        RefreshToken = response.RefreshToken,
                        Scope = response.Scope,
                    }
                };
                WriteToken(details.TokenDetails);
                token = details.TokenDetails;
                return details;
            }
            return null;
        }

        /// <summary>
        /// Serializes the whole token, refresh token included, to JSON and stores it encrypted
        /// under the single key that GetAccessToken reads.
        /// </summary>
        private static void WriteToken(TokenDetails objToken)
        {
            var jsonString = JsonConvert.SerializeObject(objToken);
            preferenceHelper.PutEncryptedString("tokenDetails", jsonString);

        }
    }
}
