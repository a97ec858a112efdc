/*
 * Loads the checkout member's profile from the server and uses it to set up the payment details
 * screen. The single async method reads the reply as a dynamic object and copies it into a Member
 * kept in two fields. It then shows or hides the tax-number, proof-of-ID, address and contact
 * sections based on country, order type and app settings. Along the way it puts identity data on
 * the shared checkout data and stores address and contact number in encrypted preferences. It ends
 * by enabling or disabling the continue button. Any exception goes to error tracking, leaving
 * whatever view changes were already made.
 */
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using IxtaLia.Helpers;
using RalriLin.Entities;
using RalriLin.Helpers.Models;

namespace IxtaLia.Activities.Checkout
{
    public partial class PaymentDetailsActivity : BaseActivity
    {
        /// <summary>
        /// Returns nothing; callers see the outcome only through the member fields, the shared
        /// checkout data, preferences and view visibility.
        /// </summary>
        async Task GetMemberDetails()
        {
            try
            {

                // The reply is dynamic, so the property reads below are bound at run time; if the
                // reply itself is null, the first read throws and control goes to the catch block.
                dynamic userAddressServerData = await UserSession.PerformTask("GetMemberDetails", IxtaLialication.Current.CheckoutData.UserId, this);
                
                // The server's ContactNumber fills both ContactNumber and MemberContactNo, and
                // TitleId/Title map to MemberTitleId/MemberTitle.
                memberDetails = new Member
                {
                    MemberId = userAddressServerData.MemberId,
                    FirstName = userAddressServerData.FirstName,
                    Surname = userAddressServerData.Surname,
                    Email = userAddressServerData.Email,
                    BranchKey = userAddressServerData.BranchKey,
                    ContactNumber = userAddressServerData.ContactNumber,
                    SubscribeEmail = userAddressServerData.SubscribeEmail,
                    SubscribeMobile = userAddressServerData.SubscribeMobile,
                    Suspended = userAddressServerData.Suspended,
                    Cancelled = userAddressServerData.Cancelled,
                    Banned = userAddressServerData.Banned,
                    Address = userAddressServerData.Address,
                    MemberTitleId = userAddressServerData.TitleId,
                    MemberTitle = userAddressServerData.Title,
                    MemberTaxId = userAddressServerData.MemberTaxId,
                    IdentityData = userAddressServerData.IdentityData,
                    MemberContactNo = userAddressServerData.ContactNumber
                };
                // Both fields refer to the same Member instance; the ShipReceive contact step
                // below reads it through PassMemberDetails.
                PassMemberDetails = memberDetails;

                // Applies only to Portugal e-commerce orders; for any other case these views keep
                // their current visibility.
                if (IxtaLialication.Current.CountryCode == "PT" && IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Ecommerce)
                {
                    actualNIFLinearLayout.Visibility = ViewStates.Visible;
                    // Exactly one of the two inner layouts ends up visible: the stored tax number,
                    // or the prompt used when there is none.
                    if (!string.IsNullOrEmpty(memberDetails.MemberTaxId))
                    {
                        NIFLinearLayout.Visibility = ViewStates.Visible;
                        NIFTxtView.SetText(memberDetails.MemberTaxId, TextView.BufferType.Normal);
                        noNIFLinearLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        noNIFLinearLayout.Visibility = ViewStates.Visible;
                        NIFLinearLayout.Visibility = ViewStates.Gone;
                    }
                    nifShadowView.Visibility = ViewStates.Visible;
                }

                if (IxtaLialication.Current.AppSettings.IsProofOfIdRequired)
                {
                    // Proof of ID is handled only for Marketplace and ShipReceive orders, and only
                    // when the app setting requires it.
                    if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.Marketplace || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.ShipReceive)
                    {
                        actualIDLinearLayout.Visibility = ViewStates.Visible;
                        // The ID details are shown only if the member has both identity data and a
                        // contact number; missing either shows the no-ID layout instead.
                        if (memberDetails.IdentityData != null && !string.IsNullOrEmpty(memberDetails.ContactNumber))
                        {
                            IDLinearLayout.Visibility = ViewStates.Visible;
                            TelephoneTxtView.Visibility = ViewStates.Visible;

                            // Expects a date that starts in year-month-day form, e.g. "1990-04-17"
                            // gives day "17", month "04", year "1990" and "17-04-1990". A string
                            // shorter than 10 characters makes Substring throw, which ends up in
                            // the catch block.
                            var dbos = memberDetails.IdentityData.DateOfBirth;
                            var dbosday = dbos.Substring(8, 2);
                            var dbosmonth = dbos.Substring(5, 2);
                            var dbosyear = dbos.Substring(0, 4);
                            var membervalue = dbosday + "-" + dbosmonth + "-" + dbosyear;
                            // The type and mod ids are kept in fields so the screen keeps the
                            // member's identity choices.
                            userIdtype = memberDetails.IdentityData.IdTypeId;
                            userIdValues = memberDetails.IdentityData.IdModId;
                            IDDetailTxtView.SetText(Common.GetStringResource(this, Resource.String.id_detail) + " : " + memberDetails.IdentityData.IdData, TextView.BufferType.Normal);
                            noIDLinearLayout.Visibility = ViewStates.Gone;

                            // When the type name is empty, MemberIdTypes is awaited instead of
                            // setting the label here; the same pattern follows for the mod value.
                            if (string.IsNullOrEmpty(memberDetails.IdentityData.IdType))
                            {
                                await MemberIdTypes(this);
                            }
                            else
                            {
                                IDTypeTxtView.SetText(Common.GetStringResource(this, Resource.String.id_type) + " : " + memberDetails.IdentityData.IdType, TextView.BufferType.Normal);
                            }
                            if (string.IsNullOrEmpty(memberDetails.IdentityData.IdMod))
                            {
                                await MemberIdValues(this);
                            }
                            else
                            {
                                IDValueTxtView.SetText(Common.GetStringResource(this, Resource.String.id_value) + " : " + memberDetails.IdentityData.IdMod, TextView.BufferType.Normal);
                            }
                            // The issued-by line is made visible only when a value exists;
                            // otherwise its visibility is left unchanged.
                            if (!string.IsNullOrEmpty(memberDetails.IdentityData.IdIssuedBy))
                            {
                                IDIssuedByTxtView.Visibility = ViewStates.Visible;
                                IDIssuedByTxtView.SetText(Common.GetStringResource(this, Resource.String.issued_by) + " : " + memberDetails.IdentityData.IdIssuedBy, TextView.BufferType.Normal);
                            }

                            // The second ID is shown only when the setting requires it and a
                            // second type is present; unlike the first ID, its values are set
                            // without label prefixes.
                            if(IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired && !string.IsNullOrEmpty(memberDetails.IdentityData.Id2Type))
                            {
                                IDDetailheader.Visibility = ViewStates.Visible;
                                IDTypeTxt2View.Visibility = ViewStates.Visible;
                                IDValueTxt2View.Visibility = ViewStates.Visible;
                                IDIssuedBy2TxtView.Visibility = ViewStates.Visible;
                                IDDetail2TxtView.Visibility = ViewStates.Visible;
                                IDTypeTxt2View.SetText(memberDetails.IdentityData.Id2Type, TextView.BufferType.Normal);
                                IDValueTxt2View.SetText(memberDetails.IdentityData.Id2Mod, TextView.BufferType.Normal);
                                IDIssuedBy2TxtView.SetText(memberDetails.IdentityData.Id2IssuedBy, TextView.BufferType.Normal);
                                IDDetail2TxtView.SetText(memberDetails.IdentityData.Id2Data, TextView.BufferType.Normal);
                            }

                            // The shared checkout data only gets identity data on this path, not
                            // when the no-ID layout is shown.
                            IxtaLialication.Current.CheckoutData.IdentityData = memberDetails.IdentityData;
                        }
                        else
                        {
                            noIDLinearLayout.Visibility = ViewStates.Visible;
                            IDLinearLayout.Visibility = ViewStates.Gone;
                        }
                        idShadowView.Visibility = ViewStates.Visible;
                    }
                }

                // The address is refreshed only when CheckAddressIsUpdated reports a change. A
                // missing address clears both the preference and userData. Otherwise the address
                // is serialized to JSON and stored encrypted. DisplayAddress then redraws from
                // userData.
                if (CheckAddressIsUpdated(userAddressServerData))
                {
                    if (userAddressServerData == null || userAddressServerData.Address == null)
                    {
                        // Removal goes through PreferenceHelper.With(this), while writes use the
                        // preferenceHelper field.
                        PreferenceHelper.With(this).Remove("userAddress");
                        userData = null;
                    }
                    else
                    {
                        string savedAddress = JsonConvert.SerializeObject(userAddressServerData.Address);
                        preferenceHelper.PutEncryptedString("userAddress", savedAddress);
                        userData = userAddressServerData.Address;
                    }
                    DisplayAddress();
                }

                ////Validate address and if member contact we set accordingly if not we get data from contactedit
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.ShipReceive)
                {
                    // Only null counts as missing, so an empty contact number still takes the
                    // available branch and is saved and displayed.
                    if (PassMemberDetails.MemberContactNo != null)
                    {
                        contactDetailsAvailableLinearLayout.Visibility = ViewStates.Visible;
                        noContactDetailsLinearLayout.Visibility = ViewStates.Gone;
                        preferenceHelper.PutEncryptedString("userContactno", PassMemberDetails.MemberContactNo);
                        ContactNumber = PassMemberDetails.MemberContactNo;
                        DisplayContactDetails();
                    }
                    else
                    {
                        noContactDetailsLinearLayout.Visibility = ViewStates.Visible;
                        contactDetailsAvailableLinearLayout.Visibility = ViewStates.Gone;
                        PreferenceHelper.With(this).Remove("userContactno");
                    }
                }
                // Runs after every section above has been updated, so validation sees the final
                // field and view state.
                bool valid = ValidateData(false);
                if (valid)
                {
                    EnableContinueButton();
                }
                else
                {
                    DisableContinueButton();
                }
                
            }
            catch (System.Exception ex)
            {
                // Failures are only recorded; no message is shown, and the continue button keeps
                // whatever state it had before.
                Common.TrackError(ex);

            }
        }
    }
}
