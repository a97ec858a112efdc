/*
 * Fetches the checkout user's membership card through a session task and saves its number to
 * preferences. It shows the number in the contact section when that section is visible, and clears
 * the saved number when the card has none.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using System;
using Newtonsoft.Json;
using Android.Content.PM;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.Members;

namespace IxtaLia.Activities.Checkout
{
	public partial class PaymentDetailsActivity : BaseActivity
	{

        private async System.Threading.Tasks.Task GetContactDetails()
        {
            try
            {
                // The response is dynamic, so member names resolve at run time and a missing
                // member throws into the catch below.
                dynamic response = await UserSession.PerformTask("GetDropNGoMemberShipDetails", IxtaLialication.Current.CheckoutData.UserId, this);
                // With no response or no card, every field and preference is left unchanged.
                if (response != null && response.Response.MembershipCardResponse != null)
                {
                    if (response.Response.MembershipCardResponse.MembershipCardNumber != null)
                    {
                        // Concatenating with "" turns the card number into a string whatever its
                        // runtime type.
                        MemberShipNo = "" + response.Response.MembershipCardResponse.MembershipCardNumber;
                        PreferenceHelper.With(this).PutString("userMembershipNo", MemberShipNo);
                        // If the contact section is hidden, the number is only saved and not
                        // displayed.
                        if (contactDetailsAvailableLinearLayout.Visibility == (ViewStates.Visible))
                        {
                            inStoreMembershipNoTxtView.Visibility = ViewStates.Visible;
                            inStoreMembershipNoTxtView.SetText(Common.GetStringResource(this, Resource.String.storemembershipnumber) + MemberShipNo, TextView.BufferType.Normal);
                        }
                    }
                    else
                    {
                        contactDetails = null;
                        MemberShipNo = "";
                        PreferenceHelper.With(this).Remove("userMembershipNo");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are recorded and swallowed, so awaiting callers never see an exception.
                Common.TrackError(ex);
            }
        }

    }
}
