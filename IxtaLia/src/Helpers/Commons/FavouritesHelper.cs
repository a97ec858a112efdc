/*
 * Toggles a box in the user's save-for-later list and reports the outcome as an integer code. For
 * a logged-in user who is online, the local database decides whether to delete or add. The server
 * is called next, and only a non-null server response updates the local database and the shared
 * Common.FavouriteCount. A logged-out user only changes the local database. Exceptions become
 * codes and toasts, and certain ApplicationException messages bring the local list back in line
 * with the server, while getDefaultValue gives a box's starting state from the in-memory global
 * list.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.Widget;
using IxtaLia.Helpers.AppAnalytics;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers.OAuth.OAuthMessages;
using RalriLin.Common;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Members;
using RalriLin.Helpers.Models;
using Newtonsoft.Json;
using GarvaNo;
using GarvaNo.Data;
using Constants = RalriLin.Common.Constants;
using FavouriteBoxes = RalriLin.EntitiesV1.Members.FavouriteBoxes;

namespace IxtaLia.Helpers.Commons
{
    /// <summary>
    /// Stateless static helpers; all shared state lives in App.Database, Common.FavouriteCount and
    /// the application's global save-for-later list.
    /// </summary>
    internal class FavouritesHelper
    {
        /// <summary>
        /// Adds the box to or removes it from the save for later list asynchronous.
        /// </summary>
        /// <returns>The or delete wish list asynchronous.</returns>
        /// <param name="boxId">Box identifier.</param>
        /// <param name="favObject">Box object.</param>
        internal static async Task<int> AddOrDeleteFavouritesAsync(Android.App.Activity activity, string boxId, dynamic favObject)
        {
            // Return codes: 0 removed, 1 added, 2 no connection, 3 failure (toast shown), 4 add
            // refused by Common.getFavAllowed or error message "1235".
            try
            {
                // The login flag is read from encrypted preferences; if it is false, the server is
                // never contacted.
                if (PreferenceHelper.With(activity).GetDecryptedBoolean("isLoggedIn"))
                {
                    // If online add to online and offline
                    if (Common.IsConnectedToInternetConnectiveManager())
                    {
                        // A box already present locally is treated as saved on the server too, so
                        // its presence alone chooses delete over add.
                        var inOnlineAndOffline = GarvaNo.App.Database.GetWishListItems(boxId);

                        // Remove from list if the item does exist in offline list
                        if (inOnlineAndOffline != null && inOnlineAndOffline.BoxId.Equals(boxId, StringComparison.OrdinalIgnoreCase))
                        {
                            // The member is rebuilt from the serialized user data in preferences
                            // on each call; its MemberId becomes the request's UserId.
                            var member = JsonConvert.DeserializeObject<Member>(PreferenceHelper.With(activity).GetDecryptedString("userDataSerialized"));
                            var favouriteBoresParamsDelete = new FavouriteBoxesParams
                            {
                                BoxId = boxId,
                                UserId = member.MemberId
                            };

                            // A null response counts as failure; server errors may instead surface
                            // as the exceptions handled below.
                            var responseDeletion = await UserSession.PerformTask("DeleteFavouriteBoxes", favouriteBoresParamsDelete, activity);

                            if (responseDeletion != null)
                            {
                                // Local deletion and the counter decrement happen only after the
                                // server accepted the delete, so the local list does not run ahead
                                // of the server.
                                AnalyticsHelper.GetInstance(activity).LogEventRemoveFromSaveForLater(boxId);
                                App.Database.DeleteSaveForLaterItem(boxId);
                                Common.FavouriteCount -= 1;
                                return 0;
                            }
                            else
                            {
                                // A failed delete leaves the local row and the counter untouched.
                                Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.errorAddingBoxToFavouritesAlreadyInList), ToastLength.Long);
                                return 3;
                            }
                        }
                        else
                        {
                            //Check if its allowed to add
                            if (Common.getFavAllowed(activity, favObject.BoxBuyAllowed, favObject.BoxSaleAllowed))
                            {
                                // Server Object
                                var member = JsonConvert.DeserializeObject<Member>(PreferenceHelper.With(activity).GetDecryptedString("userDataSerialized"));
                                // The add request sends the id as a JSON array string, e.g. boxId
                                // ab12 becomes ["ab12"], while the delete request above sends the
                                // bare id.
                                var favouriteBoresParams = new FavouriteBoxesParams
                                {
                                    // Inserts to Web api with [] characters
                                    BoxId = "[\"" + boxId + "\"]",
                                    UserId = member.MemberId
                                };
                                var response = await UserSession.PerformTask("AddToFavouriteBoxes", favouriteBoresParams, activity);
                                if (response != null)
                                {
                                    //Log firebase event
                                    AnalyticsHelper.GetInstance(activity).LogEventAddToSaveForLater(boxId);

                                    // Only the id is stored here, unlike the logged-out path,
                                    // which stores a full mapped record.
                                    App.Database.AddToSaveForLater(boxId);
                                    Common.FavouriteCount += 1;
                                    return 1;
                                }
                                else
                                {
                                    Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.errorAddingBoxToFavouritesNotInList), ToastLength.Long);
                                    return 3;
                                }
                            }
                            else
                            {
                                // Refused adds make no server call and leave the counter
                                // unchanged.
                                return 4;
                            }


                        }
                    }
                    else
                    {
                        // No Internet Connection error popup
                        activity.RunOnUiThread(() =>
                            Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.networkErrorMessageEmptyDesciption), ToastLength.Long));

                        // The connection check runs before any database or server work, so nothing
                        // is changed offline while logged in.
                        return 2;
                    }
                }
                else
                {
                    // Update offline only and enable upload process (auth false scenario)
                    var item = App.Database.GetWishListItems(boxId);
                    // The logged-out path uses the same toggle rule: if the box is found locally
                    // (case-insensitive id), it is removed; otherwise it is added.
                    if (item != null && item.BoxId.Equals(boxId, StringComparison.OrdinalIgnoreCase))
                    {
                        AnalyticsHelper.GetInstance(activity).LogEventRemoveFromSaveForLater(boxId);
                        App.Database.DeleteSaveForLaterItem(boxId);
                        Common.FavouriteCount -= 1;
                        return 0;
                    }
                    // null item and no auth
                    else
                    {
                        if (Common.getFavAllowed(activity, favObject.BoxBuyAllowed, favObject.BoxSaleAllowed))
                        {
                            // favObject must expose every property MapToSaveForLater reads, or the
                            // dynamic binding throws at runtime and the generic handler returns 3.
                            FavouriteBoxes itemFav = FavouritesHelper.MapToSaveForLater(favObject);
                            //Log firebase event
                            AnalyticsHelper.GetInstance(activity).LogEventAddToSaveForLater(boxId);
                            App.Database.InsertSaveForLaterObject(itemFav);
                            Common.FavouriteCount += 1;
                            return 1;
                        }
                        else
                        {
                            return 4;
                        }

                    }
                }
            }
            catch (TimeoutException timeoutException)
            {
                // Timeouts are tracked and toasted on the UI thread, since this method may resume
                // off it after an await.
                Common.TrackError(timeoutException);
                activity.RunOnUiThread(() =>
                    Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.timeoutErrorMessage), ToastLength.Long));
                return 3;
            }
            catch (WebException)
            {
                // The lambda rechecks connectivity to choose between a generic and a network
                // message; the method returns 3 without waiting for that check.
                activity.RunOnUiThread(async () =>
                {
                    if (await Common.IsConnectedToInternet())
                    {
                        Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.genericErrorMessage), ToastLength.Long);
                    }
                    else
                    {
                        Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.networkErrorMessageEmptyDesciption), ToastLength.Long);
                    }
                });
                return 3;
            }
            catch (ApplicationException applicationException)
            {
                Common.TrackError(applicationException);
                // Message FAVOURITE1198 is answered by storing the id locally with a second
                // argument of 1 and reporting an add, without changing FavouriteCount.
                if (applicationException.Message.Equals(Constants.GetCustomErrorMessage("FAVOURITE1198".ToUpper())))
                {
                    App.Database.AddToSaveForLater(boxId, 1);
                    return 1;
                }
                if (applicationException.Message.Equals(Constants.GetCustomErrorMessage("FAVOURITE1199".ToUpper())))
                {
                    // For FAVOURITE1199, a box that is present locally is kept and reported as
                    // added. Otherwise DeleteSaveForLaterItem still runs, the counter is
                    // decremented and 0 is returned.
                    var existingItem = App.Database.GetWishListItems(boxId);
                    if (existingItem != null && existingItem.BoxId.Equals(boxId, StringComparison.OrdinalIgnoreCase))
                    {
                        return 1;
                    }
                    App.Database.DeleteSaveForLaterItem(boxId);
                    Common.FavouriteCount -= 1;
                    return 0;
                }
                // Any other ApplicationException message falls through to 0, the same code as a
                // successful removal.
                if (applicationException.Message.Equals("1235"))
                {
                    return 4;
                }
                return 0;
            }
            catch (Exception exception)
            {
                // All remaining exceptions are tracked and reported with a short toast and code 3.
                Common.TrackError(exception);
                activity.RunOnUiThread(() =>
                    Common.ShowToast(activity, Common.GetStringResource(activity, Resource.String.genericErrorMessage), ToastLength.Short));
                return 3;
            }
        }

        /// <summary>
        /// Copies a box from one of several source types into a FavouriteBoxes record, using
        /// runtime type checks to pick property names that differ between them. Prices and the
        /// stock flag are stored as strings via ToString. EcomQuantityOnHand is converted with
        /// Convert.ToInt32, and the remaining fields are copied as they are.
        /// </summary>
        public static FavouriteBoxes MapToSaveForLater(dynamic boxObject)
        {
            FavouriteBoxes itemFav = new FavouriteBoxes();
            itemFav.BoxId = boxObject.BoxId;
            itemFav.BoxName = boxObject.BoxName;
            itemFav.CategoryName = boxObject.CategoryName;
            itemFav.CategoryFriendlyName = boxObject.CategoryFriendlyName;
            itemFav.SuperCatName = boxObject.SuperCatName;
            itemFav.SuperCatFriendlyName = boxObject.SuperCatFriendlyName;
            itemFav.CashPrice = boxObject.CashPrice.ToString();
            // BasketItem and Product expose ExchangePrice; every other source type is read through
            // ExchPrice.
            itemFav.ExchangePrice = ((!(boxObject is BasketItem) && !(boxObject is Product)) ? boxObject.ExchPrice.ToString() : boxObject.ExchangePrice.ToString());
            itemFav.SellPrice = boxObject.SellPrice.ToString();
            // Only NewBox carries OutOfEcomStock; the others supply OutOfStock, which fills the
            // same field.
            itemFav.OutOfEcomStock = (!(boxObject is NewBox) ? boxObject.OutOfStock.ToString() : boxObject.OutOfEcomStock.ToString());
            // A BasketItem is always stored as not being a master box, whatever its data says.
            itemFav.IsMasterBox = (boxObject is BasketItem) ? false : boxObject.IsMasterBox;
            // The image property is spelled ImageURLs on NewBox and ImageUrls elsewhere; both lead
            // to MediumImageURL.
            itemFav.ImageUrl = (!(boxObject is NewBox) ? boxObject.ImageUrls.MediumImageURL : boxObject.ImageURLs.MediumImageURL);
            itemFav.EcomQuantityOnHand = Convert.ToInt32(boxObject.EcomQuantityOnHand);
            itemFav.BoxBuyAllowed = boxObject.BoxBuyAllowed;
            itemFav.BoxSaleAllowed = boxObject.BoxSaleAllowed;
            itemFav.BoxWebBuyAllowed = boxObject.BoxWebBuyAllowed;
            itemFav.BoxWebSaleAllowed = boxObject.BoxWebSaleAllowed;
            itemFav.DeliveryMethodId = boxObject.DeliveryMethodId;
            itemFav.CollectionQuantity = boxObject.CollectionQuantity;
            itemFav.IsImageTypeInternal = boxObject.IsImageTypeInternal;
            itemFav.ImageNames = boxObject.ImageNames;
            itemFav.mediumImageNames = boxObject.mediumImageNames;
            return itemFav;
        }

        /// <summary>
        /// Returns 1 if the box is in the in-memory global save-for-later list, otherwise 0,
        /// without touching the database.
        /// </summary>
        public static int getDefaultValue(String boxId)
        {
            // FirstOrDefault takes the first entry whose id matches ignoring case, or null if
            // there is none.
            SaveForLater item = IxtaLialication.Current.GlobalSaveForLaterItems
                                .FirstOrDefault(saveForLaterItem => saveForLaterItem.BoxId
                                .Equals(boxId, StringComparison.OrdinalIgnoreCase));
            // This second comparison is case-sensitive: a stored id AB1 is found for a query of
            // ab1 by the lookup above but fails here, giving 0.
            if (item != null && item.BoxId.Equals(boxId))
            {
                return 1;
            }
            return 0;
        }
    }
}
