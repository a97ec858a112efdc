/*
 * Shows the checkout basket for review and sends the user on to the screen for the chosen payment
 * method. Every step reads or writes the shared checkout state on
 * IxtaLialication.Current.CheckoutData. OnCreate sets the theme before base.OnCreate, then finds
 * the views, builds the basket adapter and sets up the button text and error layout, in that
 * order. For a bitcoin order with a donation, the content is shown only after the exchange rate is
 * fetched; if that fails, an error layout appears and its refresh button retries the fetch.
 * SimpleItemDecoration draws the theme's list divider under each visible row.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using IxtaLia.Adapters.Checkout;
using IxtaLia.Helpers;

using RalriLin.Entities;
using RalriLin.RepositoriesV1.Checkout;

namespace IxtaLia.Activities.Checkout
{

    /// <summary>
    /// SingleTop means that starting this activity while it is already on top reuses that instance
    /// instead of stacking a new one.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class OrderReviewActivity : BaseActivity
    {
        RecyclerView mRecyclerView;
        RecyclerView.LayoutManager mLayoutManager;
        RelativeLayout mainRelativeLayout;
        LinearLayout mainLinearLayout;
        Button btnCheckoutNow;
        ProgressBar progressBar;
        ReviewOrderAdapter mAdapter;

        /// <summary>
        /// The adapter is built from this same object, so the list shows the basket as it was when
        /// the screen was created.
        /// </summary>
        IxtaLia.Helpers.Models.BasketData basketData;

        protected override int layoutResource { get { return Resource.Layout.activity_order_review; } }
        protected override string screenName { get { return "Order Review Screen"; } }

        LinearLayout errorLinearLayout;
        TextView errorTitleTextView;
        TextView errorSubTitleTextView;
        Button errorRefreshBtn;
        ErrorLayout errorLayout;

        List<IxtaLia.Helpers.Models.BasketItem> tempBasketItems;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // The theme has to be applied before base.OnCreate so it is in effect when the views
            // are created; a theme set after inflation does not restyle existing views.
            GetIntentDataAndSetTheme();

            base.OnCreate(savedInstanceState);

            // SetupActivity uses the views found here and the adapter and error layout built by
            // InitVariables, so these three calls must stay in this order.
            FindControls();
            InitVariables();
            SetupActivity();

            // Only bitcoin orders that carry a donation need a live exchange rate; for any other
            // order the content is shown straight away.
            if (IxtaLialication.Current.CheckoutData.PaymentId == Enums.OrderPaymentId.BitCoinPayment && IxtaLialication.Current.CheckoutData.LanraNiaData.Donate)
            {
                await GetBitCoinExchangeRate();
            }
            else
            {
                progressBar.Visibility = ViewStates.Gone;
                mainRelativeLayout.Visibility = ViewStates.Visible;
                mainLinearLayout.Visibility = ViewStates.Visible;
            }

        }

        protected override void OnResume()
        {
            base.OnResume();

            // Handlers are attached here and detached in OnPause, so each visible period holds
            // exactly one subscription and no clicks are handled while paused.
            if (!(btnCheckoutNow is null))
                btnCheckoutNow.Click += OnCheckoutClick;

            if (errorRefreshBtn != null)
                errorRefreshBtn.Click += OnRefreshButtonClick;
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (btnCheckoutNow != null)
                btnCheckoutNow.Click -= OnCheckoutClick;

            if (errorRefreshBtn != null)
                errorRefreshBtn.Click -= OnRefreshButtonClick;
        }

        void GetIntentDataAndSetTheme()
        {

            // Only EasyBuy and EasySell orders switch to the checkout theme; other order types
            // keep the activity's default theme.
            if (IxtaLialication.Current.CheckoutData.OrderType == Enums.OrderType.EasyBuy || IxtaLialication.Current.CheckoutData.OrderType == Enums.OrderType.EasySell)
            {
                SetTheme(Resource.Style.AppCheckoutTheme);
            }
        }

        private void FindControls()
        {

            btnCheckoutNow = FindViewById<Button>(Resource.Id.button_checkoutnow);

            mRecyclerView = FindViewById<RecyclerView>(Resource.Id.cardView);
            progressBar = FindViewById<ProgressBar>(Resource.Id.MyProgressbar);
            mainRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.mainRelativeLayout);
            mainLinearLayout = FindViewById<LinearLayout>(Resource.Id.mainLinearLayout);

            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorlinearLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.textview_errortitle);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.textview_errorsubtitle);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.buttonError);
        }

        private void InitVariables()
        {
            basketData = IxtaLialication.Current.CheckoutData.Basket;

            mLayoutManager = new LinearLayoutManager(this);
            mAdapter = new ReviewOrderAdapter(basketData);

            errorLayout = new ErrorLayout();

        }

        private void SetupActivity()
        {

            // The consent is cleared every time the screen is created, so a price variance consent
            // given on an earlier pass does not carry over.
            IxtaLialication.Current.CheckoutData.PriceVarianceConsent = false;

            mRecyclerView.SetLayoutManager(mLayoutManager);
            mRecyclerView.SetAdapter(mAdapter);



            // The same two order types that change the theme also change the button label to a
            // confirm wording.
            if (IxtaLialication.Current.CheckoutData.OrderType == Enums.OrderType.EasyBuy || IxtaLialication.Current.CheckoutData.OrderType == Enums.OrderType.EasySell)
            {
                btnCheckoutNow.Text = IxtaLia.Helpers.Common.GetStringResource(this, Resource.String.text_confirm_order);
            }
            else
            {
                btnCheckoutNow.Text = IxtaLia.Helpers.Common.GetStringResource(this, Resource.String.text_checkout_now);
            }

            // Common.HandlePostErrorState receives these views through errorLayout; the refresh
            // button is not part of it and is wired separately in OnResume.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ProgressBar = progressBar;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;

        }

        private void OnCheckoutClick(object sender, EventArgs e)
        {

            // Barclay, WorldPay and Paypal each open their own payment screen, while the credit,
            // collection, drop-off and bitcoin methods go straight to PaymentResultActivity. A
            // payment id not listed here makes the click do nothing.
            switch (IxtaLialication.Current.CheckoutData.PaymentId)
            {
                case Enums.OrderPaymentId.Barclay:
                    {
                        StartActivity(typeof(BarclayActivity));
                        break;
                    }
                case Enums.OrderPaymentId.WorldPay:
                    {
                        StartActivity(typeof(WorldpayActivity));
                        break;
                    }
                case Enums.OrderPaymentId.Paypal:
                    {
                        StartActivity(typeof(PaypalCheckoutActivity));
                        break;
                    }
                case Enums.OrderPaymentId.PartialPaymentType:
                    {

                        // A partial payment is routed by its secondary method; if that method is
                        // none of these three, the click does nothing.
                        switch (IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod.PaymentId)
                        {
                            case Enums.OrderPaymentId.Barclay:
                                StartActivity(typeof(BarclayActivity));
                                break;

                            case Enums.OrderPaymentId.Paypal:
                                StartActivity(typeof(PaypalCheckoutActivity));
                                break;

                            case Enums.OrderPaymentId.WorldPay:
                                StartActivity(typeof(WorldpayActivity));
                                break;
                        }
                        break;
                    }
                case Enums.OrderPaymentId.InstanceCredit:
                    {
                        StartActivity(typeof(PaymentResultActivity));
                        break;
                    }
                case Enums.OrderPaymentId.Collection:
                case Enums.OrderPaymentId.ReserveAndCollect:
                    {
                        StartActivity(typeof(PaymentResultActivity));
                        break;
                    }
                case Enums.OrderPaymentId.DropOff:
                    {
                        StartActivity(typeof(PaymentResultActivity));
                        break;
                    }
                case Enums.OrderPaymentId.GiftCardInstanceCredit:
                    {
                        StartActivity(typeof(PaymentResultActivity));
                        break;
                    }
                case Enums.OrderPaymentId.BitCoinPayment:
                    {
                        StartActivity(typeof(PaymentResultActivity));
                        break;
                    }

            }
        }

        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {

            // The error panel is hidden before the retry, and the fetch shows it again if the
            // retry also fails.
            errorLinearLayout.Visibility = ViewStates.Gone;
            await GetBitCoinExchangeRate();
        }


        private async System.Threading.Tasks.Task GetBitCoinExchangeRate()
        {
            // An empty subtitle means the fetch succeeded; each catch branch fills it from a
            // string resource or from the exception message.
            var errorTitle = "";
            var errorSubtitle = "";

            try
            {
                progressBar.Visibility = ViewStates.Visible;
                var BTCExchangeRate = await CheckoutRepository.GetBitcoinExchangeRate();

                // The rate is stored only when BitcoinInfo already exists; otherwise the fetched
                // value is dropped, but the screen still shows as a success.
                if (IxtaLialication.Current.CheckoutData.BitcoinInfo != null)
                {
                    IxtaLialication.Current.CheckoutData.BitcoinInfo.ExchangeRate = BTCExchangeRate;
                }

            }
            catch (System.TimeoutException webServerException)
            {
                Common.TrackError(webServerException);
                errorTitle = Common.GetStringResource(this, Resource.String.text_alert_error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.text_jaltenor_timeout);

            }
            catch (System.Net.WebException)
            {
                errorTitle = Common.GetStringResource(this, Resource.String.text_alert_network_error_title);

                // With no connection, the network error title is kept with a process error
                // subtitle. With a working connection, the failure is reported as a website
                // timeout under the general error title.
                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.text_checkout_processerror);
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.text_alert_error_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.text_jaltenor_website_timeout);
                }
            }

            catch (ApplicationException webServerException)
            {
                Common.TrackError(webServerException);

                errorTitle = Common.GetStringResource(this, Resource.String.text_alert_error_title);
                errorSubtitle = webServerException.Message;
            }
            catch (Exception webServerException)
            {
                Common.TrackError(webServerException);

                errorTitle = Common.GetStringResource(this, Resource.String.text_alert_error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.text_alert_common_error_message);
            }

            // The progress bar is hidden whether the fetch succeeded or failed.
            progressBar.Visibility = ViewStates.Gone;

            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                mainLinearLayout.Visibility = ViewStates.Gone;
                Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
            }
            else
            {
                // mainRelativeLayout is made visible only here on success; on failure only
                // mainLinearLayout is hidden, and the error layout is shown instead.
                mainRelativeLayout.Visibility = ViewStates.Visible;
                mainLinearLayout.Visibility = ViewStates.Visible;
            }

        }


    }

    /// <summary>
    /// Draws a divider from the theme's list divider drawable below each child currently attached
    /// to the RecyclerView.
    /// </summary>
    public class SimpleItemDecoration : RecyclerView.ItemDecoration
    {
        private Drawable divider;
        /// <summary>
        /// A single attribute is requested, so index 0 of the styled attributes in the constructor
        /// refers to ListDivider.
        /// </summary>
        private int[] attributes = new int[] { Android.Resource.Attribute.ListDivider };


        public SimpleItemDecoration(Android.Content.Context context)
        {
            Android.Content.Res.TypedArray styledAttributes = context.ObtainStyledAttributes(attributes);
            divider = styledAttributes.GetDrawable(0);
            // Recycle hands the TypedArray back for reuse, so it must not be read after this; the
            // drawable has already been taken out of it.
            styledAttributes.Recycle();
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDraw(c, parent, state);

            // The divider is inset 25 pixels on each side; for a parent 1080 wide it spans x = 25
            // to 1055.
            int left = 25;
            int right = parent.Width - 25;

            for (int i = 0; i < parent.ChildCount; i++)
            {
                View child = parent.GetChildAt(i);
                RecyclerView.LayoutParams layoutParams = child.LayoutParameters.JavaCast<RecyclerView.LayoutParams>();

                // The divider starts just below the child's bottom margin and is as tall as the
                // drawable's intrinsic height; for a child bottom of 200, a margin of 8 and a
                // height of 2, it covers y = 208 to 210.
                int top = child.Bottom + layoutParams.BottomMargin;
                int bottom = top + divider.IntrinsicHeight;

                divider.SetBounds(left, top, right, bottom);
                divider.Draw(c);
            }
        }
    }
}
