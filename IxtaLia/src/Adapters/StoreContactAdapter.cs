/*
 * Lists stores with a name, a region image and contact buttons, using two RecyclerView adapters
 * that differ only in the item type they hold (NearestStore or Store) and that share
 * StoreContactViewHolder. Each bind sets the row's text and image. On a holder's first bind it
 * also wires WhatsApp, dial and online-form taps. The tap handlers read the row index from the
 * holder, which every bind refreshes, so a recycled row acts on the store it currently shows.
 * FeedData appends to the list, ClearData empties it, and each then refreshes the whole view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using IxtaLia.Models;
using RalriLin.EntitiesV1.Stores;
using Uri = Android.Net.Uri;
using NearestStore = IxtaLia.Models.NearestStore;
using Store = RalriLin.EntitiesV1.Store;

namespace IxtaLia.Adapters
{
class NearestStoreContactAdapter : RecyclerView.Adapter
{
public NearestStoreContactAdapter(Activity activity, List<NearestStore> storeContactItems)
{
// Keeps the caller's list itself rather than a copy, so ClearData and FeedData change that same
// list.
this.storeContactItems = storeContactItems;
this.activity = activity;
}



public override int ItemCount => storeContactItems.Count();

public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
{
StoreContactViewHolder vh = (holder as StoreContactViewHolder);
vh.storeNameText.Text = storeContactItems[position].StoreName;
// The default store icon is set on every bind, so a row whose store has no region images does not
// keep an image from an earlier bind.
vh.storeNameText.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.imageviewwithstoreleft, 0, 0, 0);
vh.position = position;
// A throwaway ImageView takes the region image; its drawable is read right after the load call, so
// it holds the placeholder until the callback puts the loaded image on the row.
ImageView img = new ImageView(activity);
PicassoCallback callback = new PicassoCallback();
callback.imageView = img;
callback.textView = vh.storeNameText;
if (storeContactItems[position].RegionImageUrls != null)
{
ImageLoadHelper.GetInstance().ImageLoadDoorStep(storeContactItems[position].RegionImageUrls[0], Resource.Drawable.imageviewwithstore, img, callback, 2);
Drawable startDrawableCompat = img.Drawable;
vh.storeNameText.SetCompoundDrawablesWithIntrinsicBounds(startDrawableCompat, null, null, null);
}

// A holder whose WhatsApp image already carries the holder as its Tag has been bound before and
// already has its handlers.
bool firstBind = !(vh.whatsAppImage.Tag is StoreContactViewHolder);
vh.whatsAppImage.Tag = vh;
vh.phoneImage.Tag = vh;


// Click handlers are added only on the first bind of a holder, so a recycled row runs each handler
// once.
if (firstBind)
{
vh.whatsAppImage.Click += (object sender, EventArgs e) =>
{
// Reads the holder back from the Tag and uses its current position, so after recycling the tap
// targets the store now shown; a null PhoneNumber does nothing.
vh = (StoreContactViewHolder)vh.whatsAppImage.Tag;
if (storeContactItems[vh.position].PhoneNumber != null)
{

string contact = storeContactItems[vh.position].PhoneNumber;
// The phone number is appended as is to the WhatsApp send link.
Uri uri = Uri.Parse("https://api.whatsapp.com/send?phone=" + contact);
Intent sendIntent = new Intent(Intent.ActionView, uri);

activity.StartActivity(sendIntent);
}

};

vh.phoneImage.Click += (object sender, EventArgs e) =>
{
vh = (StoreContactViewHolder)vh.phoneImage.Tag;
if (storeContactItems[vh.position].PhoneNumber != null)
{
string contact = storeContactItems[vh.position].PhoneNumber;
// ActionDial opens the dialer with the number filled in; it does not place the call.
Uri uri = Uri.Parse("tel:" + contact);
Intent callIntent = new Intent(Intent.ActionDial, uri);
activity.StartActivity(callIntent);
}
};

vh.onlineLinkImage.Click += OnlineLinkImage_Click;
}

}

/// <summary>
/// Opens the online form screen whichever row was tapped.
/// </summary>
private void OnlineLinkImage_Click(object sender, EventArgs e)
{
var intent = new Intent(Application.Context, typeof(OnlineFormActivity));
activity.StartActivity(intent);
}

public void ClearData()
{
this.storeContactItems.Clear();
NotifyDataSetChanged();
}

public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
{
View itemView = LayoutInflater.From(parent.Context).
Inflate(Resource.Layout.store_item, parent, false);

return new StoreContactViewHolder(itemView);
}

/// <summary>
/// Adds the new stores to the end of the list and redraws every row.
/// </summary>
public void FeedData(IEnumerable<NearestStore> storeContacts)
{

foreach (var storeItem in storeContacts)
storeContactItems.Add(storeItem);
NotifyDataSetChanged();
}

private List<NearestStore> storeContactItems;
private readonly Activity activity;

}

/// <summary>
/// Uses the same binding and tap handling as NearestStoreContactAdapter, over RalriLin Store items.
/// </summary>
class StoreContactAdapter : RecyclerView.Adapter
{
public StoreContactAdapter(Activity activity, List<Store> storeContactItems)
{
this.storeContactItems = storeContactItems;
this.activity = activity;
}



public override int ItemCount => storeContactItems.Count();

public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
{
StoreContactViewHolder vh = (holder as StoreContactViewHolder);
vh.storeNameText.Text = storeContactItems[position].StoreName;
vh.storeNameText.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.imageviewwithstoreleft, 0, 0, 0);
vh.position = position;
ImageView img = new ImageView(activity);
PicassoCallback callback = new PicassoCallback();
callback.imageView = img;
callback.textView = vh.storeNameText;
if (storeContactItems[position].RegionImageUrls != null)
{
// As in the other adapter, the region image is read from the throwaway view right after the load
// call; the drawable read back comes from that view.
ImageLoadHelper.GetInstance().ImageLoadDoorStep(storeContactItems[position].RegionImageUrls[0], Resource.Drawable.imageviewwithstore, img, callback, 2);
Drawable startDrawableCompat = img.Drawable;
vh.storeNameText.SetCompoundDrawablesWithIntrinsicBounds(startDrawableCompat, null, null, null);
}

bool firstBind = !(vh.whatsAppImage.Tag is StoreContactViewHolder);
vh.whatsAppImage.Tag = vh;
vh.phoneImage.Tag = vh;


if (firstBind)
{
vh.whatsAppImage.Click += (object sender, EventArgs e) =>
{
vh = (StoreContactViewHolder)vh.whatsAppImage.Tag;
if (storeContactItems[vh.position].PhoneNumber != null)
{

string contact = storeContactItems[vh.position].PhoneNumber;
Uri uri = Uri.Parse("https://api.whatsapp.com/send?phone=" + contact);
Intent sendIntent = new Intent(Intent.ActionView, uri);

activity.StartActivity(sendIntent);
}

};

vh.phoneImage.Click += (object sender, EventArgs e) =>
{
vh = (StoreContactViewHolder)vh.phoneImage.Tag;
if (storeContactItems[vh.position].PhoneNumber != null)
{
string contact = storeContactItems[vh.position].PhoneNumber;
Uri uri = Uri.Parse("tel:" + contact);
Intent callIntent = new Intent(Intent.ActionDial, uri);
activity.StartActivity(callIntent);
}
};

vh.onlineLinkImage.Click += OnlineLinkImage_Click;
}

}

private void OnlineLinkImage_Click(object sender, EventArgs e)
{
var intent = new Intent(Application.Context, typeof(OnlineFormActivity));
activity.StartActivity(intent);
}

public void ClearData()
{
this.storeContactItems.Clear();
NotifyDataSetChanged();
}

public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
{
View itemView = LayoutInflater.From(parent.Context).
Inflate(Resource.Layout.store_item, parent, false);

return new StoreContactViewHolder(itemView);
}

public void FeedData(IEnumerable<Store> storeContacts)
{

foreach (var storeItem in storeContacts)
storeContactItems.Add(storeItem);
NotifyDataSetChanged();
}

private List<Store> storeContactItems;
private readonly Activity activity;

}
/// <summary>
/// Holds the name label and the three contact images of one store_item row, plus the row index used
/// by the tap handlers.
/// </summary>
public class StoreContactViewHolder : RecyclerView.ViewHolder
{
public TextView storeNameText { get; set; }

public ImageView phoneImage { get; set; }

public ImageView whatsAppImage { get; set; }

public ImageView onlineLinkImage { get; set; }

/// <summary>
/// Set on each bind and read by the tap handlers when they run.
/// </summary>
public int position { get; set; }


public StoreContactViewHolder(View itemView) : base(itemView)
{
storeNameText = itemView.FindViewById<TextView>(Resource.Id.storeNameText);
phoneImage = itemView.FindViewById<ImageView>(Resource.Id.phoneImage);
whatsAppImage = itemView.FindViewById<ImageView>(Resource.Id.whatsAppImage);
onlineLinkImage = itemView.FindViewById<ImageView>(Resource.Id.onlineLinkImage);
}

}
}
