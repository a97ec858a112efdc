using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Commons;

namespace IxtaLia.Services
{
    /// <summary>
    /// Runs the configuration a "config_fetchg" push names under CONFIG_TO_RUN. The app's one
    /// remote configuration is its pre-login settings: "appSettings" drops the cached copy and
    /// fetches it again, since Settings.LoadPreloginSettings never refreshes a cached one.
    /// </summary>
    [Service(Exported = false)]
    public class ConfigService : Service
    {
        public const string CONFIG_TO_RUN = "config_to_run";
        const string AppSettingsConfig = "appSettings";

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent != null && intent.GetStringExtra(CONFIG_TO_RUN) == AppSettingsConfig)
            {
                _ = RefreshAppSettings();
            }
            else
            {
                StopSelf();
            }
            return StartCommandResult.NotSticky;
        }

        async Task RefreshAppSettings()
        {
            try
            {
                PreferenceHelper.With(this).Remove(AppSettingsConfig);
                await Settings.LoadPreloginSettings(this);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
            StopSelf();
        }
    }
}
