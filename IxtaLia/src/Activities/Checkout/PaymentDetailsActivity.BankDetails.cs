/*
 * Loads the user's checkout bank details and keeps a JSON copy in preferences under
 * "userBankDetails" in step with the activity's bankDetails field. The fetched result goes to
 * CheckBankDetailsIsUpdated first. Only when that returns true are the cache and field changed and
 * DisplayBankDetails called.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.BankDetail;
using Newtonsoft.Json;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxtaLia.Activities.Checkout
{
    public partial class PaymentDetailsActivity : BaseActivity
    {
        private async Task GetBankDetails()
        {
            try
            {
                dynamic result = await UserSession.PerformTask("GetBankDetails", IxtaLialication.Current.CheckoutData.UserId, this);
                // The null checks come after this call, so it gets whatever PerformTask returned,
                // null included.
                if (this.CheckBankDetailsIsUpdated(result))
                {
                    // If any level is missing, both the cache and the field are cleared, so
                    // neither keeps the previous details.
                    if (result == null || result.Response == null || result.Response.BankDetails == null)
                    {
                        PreferenceHelper.With(this).Remove("userBankDetails");
                        this.bankDetails = null;
                    }
                    else
                    {
                        string bankDetailsCache = JsonConvert.SerializeObject(result.Response.BankDetails);
                        PreferenceHelper.With(this).PutString("userBankDetails", bankDetailsCache);
                        this.bankDetails = result.Response.BankDetails;
                    }
                    // This runs after the field is set in either branch, so it reads the new
                    // value.
                    DisplayBankDetails();                    
                }
            }
            catch (Exception exp)
            {
                // Errors, including failed member lookups on the dynamic result, are logged and
                // not rethrown, so the awaiting caller completes normally.
                Common.TrackError(exp);
            }
        }
    }
}
