/*
 * Loads and shows the checkout payment details screen. It fetches payment methods and, for buy
 * orders, recycle options, then reads cached address, bank, member, wallet, contact and identity
 * data from preferences into fields and views. If no error message has been set by the time
 * display finishes, it runs post-load steps and refreshes member, bank, wallet and contact data
 * according to order type. Each failure is turned into a localized title and subtitle by exception
 * type, and a non-empty errorSubtitle field is what makes the error layout appear. Two helpers
 * fill the identity type and value spinner lists: MemberIdTypes calls MemberIdValues once the
 * types are loaded, and both report errors through local strings on the UI thread.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.EntitiesV1.BankDetail;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1.Members;
using RalriLin.EntitiesV1.Stores;
using RalriLin.Helpers;
using RalriLin.Helpers.Models;
using RalriLin.RepositoriesV1.Checkout;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.Net;
using System.Threading.Tasks;
using Member = RalriLin.Helpers.Models.Member;

namespace IxtaLia.Activities.Checkout
{
    public partial class PaymentDetailsActivity : BaseActivity
    {
        /// <summary>
        /// Drives the whole load: network fetches and cache reads first, then display, then the
        /// follow-up fetches, with every failure ending in the shared error fields that are checked
        /// at the end.
        /// </summary>
        public async Task LoadPaymentDetailsAndPerformPostLoadingOperations()
        {
            // Cleared first so a message left by an earlier attempt neither blocks the post-load
            // steps nor shows the error layout again.
            errorSubtitle = "";
            try
            {
                // The content stays hidden until the post-load steps succeed, so a failure before
                // that point leaves only the progress bar, which is then hidden, and the error
                // layout.
                mainRelativeLayout.Visibility = ViewStates.Gone;
                progressBar.Visibility = ViewStates.Visible;
                // Kept in the field, so a repeated call reuses the methods already fetched instead
                // of asking the repository again.
                if (availPaymentMethods == null)
                    availPaymentMethods = await CheckoutRepository.GetPaymentMethods(IxtaLialication.Current.PlatformId, IxtaLialication.Current.CheckoutData.OrderType);
                // Fills userData, bankDetails, memberData, memberWalletAddress and paypalAddress
                // before DisplayPaymentDetails runs.
                GetCacheData();
                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.BUY)
                {
                    // Recycle options are fetched only for BUY orders, and only the first time.
                    if (recycleOptions == null)
                        recycleOptions = await RalriLin.RepositoriesV1.CheckoutRepository.GetRecycleOptions();
                }

                DisplayPaymentDetails();

                // errorSubtitle is checked again here because it was empty after the reset, so
                // only the display step can have set it; if it did, the remaining steps are
                // skipped.
                if (string.IsNullOrEmpty(errorSubtitle))
                {
                    await PerformPostPaymentLoadingOperations();

                    // The content is shown before the member, bank, wallet and contact fetches, so
                    // those calls update a screen that is already visible.
                    mainRelativeLayout.Visibility = ViewStates.Visible;
                    progressBar.Visibility = ViewStates.Gone;

                    await GetMemberDetails();

                    // Bank and PayPal data apply only to BUY and INSTORE orders, the same two
                    // types for which GetCacheData reads bank and member data.
                    if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.BUY || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.INSTORE)
                    {
                        await GetBankDetails();
                        // When wallet addresses are enabled, the stored wallet address is
                        // refreshed and the note is shown; otherwise the email view is hidden,
                        // since paypalAddress then comes from the member email.
                        if (IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled)
                        {
                            await GetWalletAddress();
                            lanraniaPayPalNote.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            paypalEmailId.Visibility = ViewStates.Gone;
                        }
                    }

                    if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.INSTORE)
                    {
                        await GetContactDetails();
                    }
                }
            }
            catch (TimeoutException e)
            {
                // Timeouts, application exceptions and other exceptions are passed to TrackError;
                // web exceptions are not.
                Common.TrackError(e);

                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = Common.GetStringResource(this, Resource.String.timeout_error_description);
            }
            catch (WebException we)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.server_error_title);
                // Connectivity decides the message: offline gives the server error title with the
                // connection text, while online swaps in the generic error title and the server
                // error subtitle.
                bool isConnectedToInternet = await Common.IsConnectedToInternet();
                if (!isConnectedToInternet)
                    errorSubtitle = Common.GetStringResource(this, Resource.String.connection_error_description);
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.error);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.server_error_sub_title);
                }
            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);

                errorTitle = Common.GetStringResource(this, Resource.String.error);
                // The exception's own message is shown to the user as the subtitle.
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                Common.TrackError(e);

                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = Common.GetStringResource(this, Resource.String.application_error_description);
            }

            // Reached on both success and failure, so the spinner never stays visible.
            progressBar.Visibility = ViewStates.Gone;
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
            }
        }

        /// <summary>
        /// Reads the values saved in preferences into fields and fills the contact and identity
        /// views; it makes no network calls.
        /// </summary>
        private void GetCacheData()
        {
            // The new instance is replaced at once by the deserialized value on the next line.
            userData = new Address();
            string userAddress = preferenceHelper.GetDecryptedString("userAddress", "");
            userData = JsonConvert.DeserializeObject<Address>(userAddress);

            if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.BUY || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.INSTORE)
            {
                bankDetails = new BankDetails();
                // Bank details are read with GetString, while the address, member data and contact
                // number use GetDecryptedString.
                string userBankDetails = preferenceHelper.GetString("userBankDetails", "");
                bankDetails = JsonConvert.DeserializeObject<BankDetails>(userBankDetails);

                memberData = new Member();
                string userDetails = preferenceHelper.GetDecryptedString("userDataSerialized", "");
                memberData = JsonConvert.DeserializeObject<Member>(userDetails);

                if (IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled)
                {
                    // Defaults to null, so a missing wallet address gives an empty paypalAddress
                    // further down.
                    memberWalletAddress = PreferenceHelper.With(this).GetDecryptedString("memberPaypalWalletAddress", null);
                }

                if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.INSTORE)
                {
                    ContactNumber = PreferenceHelper.With(this).GetDecryptedString("userContactno", null);
                    MemberShipNo = PreferenceHelper.With(this).GetString("userMembershipNo", null);

                    // With a contact number the number is shown with its label prefix; without one
                    // the empty-state layout replaces the contact layout.
                    if (!string.IsNullOrEmpty(ContactNumber))
                    {
                        contactNoTxtView.SetText(Common.GetStringResource(this, Resource.String.mobile_number_with_space_txt) + ContactNumber, TextView.BufferType.Normal);
                    }
                    else
                    {
                        noContactDetailsLinearLayout.Visibility = ViewStates.Visible;
                        contactDetailsAvailableLinearLayout.Visibility = ViewStates.Gone;
                    }
                    // Because the else branch above hides the contact layout, the membership
                    // number is shown only when a contact number exists.
                    if (!string.IsNullOrEmpty(MemberShipNo) && contactDetailsAvailableLinearLayout.Visibility == ViewStates.Visible)
                    {
                        inStoreMembershipNoTxtView.Visibility = ViewStates.Visible;
                        inStoreMembershipNoTxtView.SetText(Common.GetStringResource(this, Resource.String.in_store_membership_number_txt) + MemberShipNo, TextView.BufferType.Normal);
                    }

                }

                // The identity block is shown whenever proof of ID is required, even when no
                // identity data is stored.
                if (IxtaLialication.Current.AppSettings.IsProofOfIdRequired == true)
                {
                    if (IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.BUY || IxtaLialication.Current.CheckoutData.OrderType == EnumOrderType.INSTORE)
                    {
                        actualIDLinearLayout.Visibility = ViewStates.Visible;

                        var idData = new MembersIdentityData();
                        // When nothing is stored this is null, and neither IDLinearLayout nor
                        // noIDLinearLayout has its visibility changed.
                        var user = preferenceHelper.GetDecryptedString("userIdentityData", null);
                        if (user != null)
                        {
                            idData = JsonConvert.DeserializeObject<MembersIdentityData>(user);
                            // A stored value that deserializes to null shows the no-ID layout
                            // instead of the details.
                            if (idData != null)
                            {
                                IDLinearLayout.Visibility = ViewStates.Visible;
                                string dob = idData.DateOfBirth;
                                String formatedIdDob = dob.Substring(8, 2) + '-' + dob.Substring(5, 2) + '-' + dob.Substring(0, 4);
                                IDDetailTxtView.SetText(Common.GetStringResource(this, Resource.String.identity_id_label) + " : " + idData.IdData, TextView.BufferType.Normal);
                                IDTypeTxtView.SetText(Common.GetStringResource(this, Resource.String.type_text) + " : " + idData.IdType, TextView.BufferType.Normal);
                                IDValueTxtView.SetText(Common.GetStringResource(this, Resource.String.id_text) + " : " + idData.IdMod, TextView.BufferType.Normal);
                                // The issuer line is added only when secondary proof is required
                                // and the issuer value is non-empty.
                                if (IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired && !string.IsNullOrEmpty(idData.IdIssuedBy))
                                {
                                    IDIssuedByTxtView.Visibility = ViewStates.Visible;
                                    IDIssuedByTxtView.SetText(Common.GetStringResource(this, Resource.String.id_issued_by_label) + " : " + idData.IdIssuedBy, TextView.BufferType.Normal);
                                }
                                // The second ID's views show only when secondary proof is required
                                // and a second type exists; their values are set without label
                                // prefixes.
                                if (IxtaLialication.Current.AppSettings.IsProofOfIdSecRequired && !string.IsNullOrEmpty(idData.Id2Type))
                                {
                                    IDDetailheader.Visibility = ViewStates.Visible;
                                    IDTypeTxt2View.Visibility = ViewStates.Visible;
                                    IDValueTxt2View.Visibility = ViewStates.Visible;
                                    IDIssuedBy2TxtView.Visibility = ViewStates.Visible;
                                    IDDetail2TxtView.Visibility = ViewStates.Visible;
                                    IDTypeTxt2View.SetText(idData.Id2Type, TextView.BufferType.Normal);
                                    IDValueTxt2View.SetText(idData.Id2Mod, TextView.BufferType.Normal);
                                    IDIssuedBy2TxtView.SetText(idData.Id2IssuedBy, TextView.BufferType.Normal);
                                    IDDetail2TxtView.SetText(idData.Id2Data, TextView.BufferType.Normal);
                                }
                                noIDLinearLayout.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                noIDLinearLayout.Visibility = ViewStates.Visible;
                                IDLinearLayout.Visibility = ViewStates.Gone;
                            }
                        }
                        idShadowView.Visibility = ViewStates.Visible;
                    }

                }

                // With wallet addresses enabled this is the stored wallet address, or an empty
                // string if none is stored; otherwise it is the member's email from memberData.
                paypalAddress = IxtaLialication.Current.AppSettings.isPaypalWalletAddressEnabled ? (!string.IsNullOrEmpty(memberWalletAddress) ? memberWalletAddress : "") : memberData.Email;
            }
        }

        /// <summary>
        /// Loads the member ID types into idTypes, shows the name of the type matching userIdtype,
        /// then chains to MemberIdValues.
        /// </summary>
        private async Task MemberIdTypes(Activity activity)
        {
            // These locals hide the class fields of the same name, so failures here never change
            // the errorSubtitle that LoadPaymentDetailsAndPerformPostLoadingOperations checks.
            string errorTitle = "";
            string errorSubtitle = "";
            try
            {
                var response = await UserSession.PerformTask("GetMemberIdTypes", null, this);
                var data = response.response.data;
                // Each returned item becomes a SpinnerValue that keeps its idTypeId as Id and its
                // idType as Name.
                List<Datum> datList = new List<Datum>(data);
                for (int i = 0; i < datList.Count; i++)
                {
                    idTypes.Add(new SpinnerValue()
                    {
                        Id = datList[i].idTypeId,
                        Name = datList[i].idType,
                    });
                }
                // -1 means no type is selected. If userIdtype is missing from the list, Find
                // returns null, IndexOf returns -1, and the indexer throws, which the general
                // Exception branch turns into the application error message.
                if (userIdtype != -1)
                {
                    var idTyeVal = idTypes.Find(obj => obj.Id == userIdtype);
                    var index = idTypes.IndexOf(idTyeVal);
                    string nameIdType = idTypes[index].Name;
                    IDTypeTxtView.SetText(idTypes[index].Name, TextView.BufferType.Normal);
                }

                // Values depend on the selected type, so they are requested only after the type
                // list has loaded.
                await MemberIdValues(this);
            }
            catch (TimeoutException e)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = Common.GetStringResource(this, Resource.String.timeout_error_description);
            }
            catch (WebException we)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.server_error_title);
                bool isConnectedToInternet = await Common.IsConnectedToInternet();
                if (!isConnectedToInternet)
                    errorSubtitle = Common.GetStringResource(this, Resource.String.connection_error_description);
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.error);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.server_error_sub_title);
                }
            }
            catch (ApplicationException e)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = Common.GetStringResource(this, Resource.String.application_error_description);
            }
            finally
            {
                // The finally block always hides the progress bar on the UI thread; on failure it
                // first attaches the error views to errorLayout and makes the error layout
                // visible.
                RunOnUiThread(() =>
                {

                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                    }

                    progressBar.Visibility = ViewStates.Gone;


                });
            }
        }

        /// <summary>
        /// Rebuilds idValues from the identity details for userIdtype and shows the name of the
        /// entry matching userIdValues.
        /// </summary>
        private async Task MemberIdValues(Activity activity)
        {

            string errorTitle = "";
            string errorSubtitle = "";
            try
            {

                var response = new MemberIdentityDetailsRootReponse();
                // The list is cleared before filling, so each call replaces the earlier values
                // instead of adding to them.
                if (idValues != null && idValues.Count > 0)
                {
                    idValues.Clear();
                }
                // The request is made only when a type is selected; otherwise response stays the
                // empty object created above.
                if (userIdtype != -1)
                {
                    response = await UserSession.PerformTask("GetMemberIdentityDetails", userIdtype, this);
                }

                    // When the data is null, idValues stays empty and no value text is set.
                    if (response.response.data != null)
                    {

                        var idValue = response.response.data.idModData;
                        List<IdModData> valuesList = new List<IdModData>(idValue);
                        for (int i = 0; i < valuesList.Count; i++)
                        {
                            idValues.Add(new SpinnerValue()
                            {
                                Id = valuesList[i].idModId,
                                Name = valuesList[i].idMod,
                            });
                        }

                        // Uses the same lookup as the type list: an ID that is not in the list
                        // makes the indexer throw, and the general Exception branch handles it.
                        if (userIdValues != -1)
                        {
                            var idVal = idValues.Find(obj => obj.Id == userIdValues);
                            var indexOfIdval = idValues.IndexOf(idVal);
                            IDValueTxtView.SetText(idValues[indexOfIdval].Name, TextView.BufferType.Normal);
                        }
                    }



            }
            catch (TimeoutException e)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = Common.GetStringResource(this, Resource.String.timeout_error_description);
            }
            catch (WebException we)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.server_error_title);
                bool isConnectedToInternet = await Common.IsConnectedToInternet();
                if (!isConnectedToInternet)
                    errorSubtitle = Common.GetStringResource(this, Resource.String.connection_error_description);
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.error);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.server_error_sub_title);
                }
            }
            catch (ApplicationException e)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = e.Message;
            }
            catch (Exception e)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.error);
                errorSubtitle = Common.GetStringResource(this, Resource.String.application_error_description);
            }
            finally
            {
                // Same UI-thread cleanup as in MemberIdTypes, using this method's own error
                // locals.
                RunOnUiThread(() =>
                {

                    if (!string.IsNullOrEmpty(errorSubtitle))
                    {
                        errorTitleTextView.Text = errorTitle;
                        errorSubTitleTextView.Text = errorSubtitle;
                        errorLayout.MainErrorLayout = errorLinearLayout;
                        errorLayout.ProgressBar = progressBar;
                        errorLayout.ErrorTitle = errorTitleTextView;
                        errorLayout.ErrorSubTitle = errorSubTitleTextView;
                        errorLayout.MainErrorLayout.Visibility = ViewStates.Visible;
                    }

                    progressBar.Visibility = ViewStates.Gone;


                });
            }
        }
    }

}
