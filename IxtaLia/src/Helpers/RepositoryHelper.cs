/*
 * Dispatches home-screen data requests by method name to HomeRepository after a connectivity
 * check, and makes sure pre-login settings get loaded. An unknown name returns null. Being offline
 * raises WebException, and every exception is rethrown wrapped under its own type.
 * LoadPreLoginSettings fetches the settings and stores their JSON, minVersion and a loaded flag in
 * preferences. It also sets the application-wide settings and currency symbol, then sends a
 * broadcast.
 */
using Android.Content;
using Android.Content.PM;
using IxtaLia.Helpers.Commons;
using RalriLin.EntitiesV1.Settings;
using RalriLin.Helpers;
using RalriLin.Repositories;
using RalriLin.RepositoriesV1.Settings;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;
namespace IxtaLia.Helpers
{
    class RepositoryHelper
    {
        private static bool isPreLoginRunning = false;

        public static async Task<dynamic> PerformTask(string methodName, Context context)
        {
            try
            {
                if (Common.IsConnectedToInternetConnectiveManager())
                {
                    #region appdata load
                    // Starts a settings load only when no appSettings string is stored and no load
                    // is flagged. The call is not awaited, so the data request below goes ahead
                    // without waiting for settings.
                    if (!isPreLoginRunning && PreferenceHelper.With(context).GetString("appSettings", null) == null)
                    {
                        isPreLoginRunning = true;
                        RepositoryHelper.LoadPreLoginSettings(context);
                        isPreLoginRunning = false;
                    }
                    #endregion appdata load

                    if (methodName.Equals("banner"))
                    {
                        return await HomeRepository.GetBannerData();
                    }
                    else if (methodName.Equals("hotproducts"))
                    {
                        return await HomeRepository.GetHomeScreenData(HomeScreenDataType.HotProducts);
                    }
                    else if (methodName.Equals("topSellers"))
                    {
                        return await HomeRepository.GetHomeScreenData(HomeScreenDataType.TopSellers);
                    }
                    else if (methodName.Equals("mostWanted"))
                    {
                        return await HomeRepository.GetHomeScreenData(HomeScreenDataType.MostWanted);
                    }
                }
                else
                {
                    // Being offline is reported as a WebException, which the matching catch below
                    // rewraps.
                    throw new WebException("WebException");
                }
            }
            catch (TimeoutException e)
            {
                // Each catch rethrows a new exception of the same type with a fixed message and
                // the original as inner exception, so callers can still tell timeouts from network
                // errors.
                throw new TimeoutException("TimeoutException", e);
            }
            catch (WebException e)
            {
                throw new WebException("WebException", e);
            }
            catch (Exception e)
            {
                throw new Exception("Exception", e);
            }

            // Reached only when methodName matches none of the four names.
            return null;
        }

        /// <summary>
        /// This loads the Setting application pre login
        /// </summary>
        protected static async Task LoadPreLoginSettings(Context context)
        {
            // Any failure is swallowed and leaves appSettings unstored, so the next PerformTask
            // call finds it empty and tries again.
            try
            {
                if (string.IsNullOrEmpty(PreferenceHelper.With(context).GetString("appSettings", null)))
                {
                    // The installed package's version code is sent as a string along with the
                    // environment.
                    string appVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
                    PreLoginSettings preLoginSettings = await SettingRepository.GetPreLoginSettings(5, appVersion, Common.GetAppEnvironment());
                    if (preLoginSettings != null)
                    {
                        AppSetting appSettings = Settings.GetAppSetting(preLoginSettings);
                        string appSettingsJson = JsonConvert.SerializeObject(appSettings);
                        PreferenceHelper.With(context).PutString("appSettings", appSettingsJson);
                        PreferenceHelper.With(context).PutInt("minVersion", appSettings.minVersion);
                        IxtaLialication.Current.AppSettings = appSettings;
                        IxtaLialication.Current.CurrencySymbol = appSettings.CurrencySymbol;
                        PreferenceHelper.With(context).PutBoolean("isAppSettingsLoaded", true);

                        // After settings are stored, any receiver registered for this action is
                        // notified.
                        Intent intent = new Intent("IxtaLia.Receiver.PreLoginSettingsReceiver");
                        context.SendBroadcast(intent);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        protected void SendBroadcast()
        {
        }
    }
}
