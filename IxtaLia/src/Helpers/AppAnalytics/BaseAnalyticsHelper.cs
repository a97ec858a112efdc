/*
 * Wraps one shared Firebase Analytics instance kept in a static field: InitializeAnalytics must
 * run first, and then the instance methods set user properties and log events through it.
 */
using System;
using Android.App;
using Android.OS;
using IxtaLia.Helpers.Models;
using RalriLin.Entities;

namespace IxtaLia.Helpers.AppAnalytics
{
    public class BaseAnalyticsHelper
    {
        protected static Firebase.Analytics.FirebaseAnalytics AnalyticsEvent;

        public static void InitializeAnalytics(Activity activity)
        {
            if (AnalyticsEvent == null)
            {
                AnalyticsEvent = Firebase.Analytics.FirebaseAnalytics.GetInstance(activity);
            }
        }

        /// <summary>
        /// Unlike WriteEvent, this method has no try/catch, so calling it before
        /// InitializeAnalytics lets the null-field exception reach the caller.
        /// </summary>
        public void SetUserProperty(string key, string value)
        {
            AnalyticsEvent.SetUserProperty(key, value);
        }

        public void WriteEvent(string EventName, Bundle bundle)
        {
            try
            {
                AnalyticsEvent.LogEvent(EventName, bundle);
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
            }
        }
    }
}
