/*
 * Builds the buying-help topic list for the current country at run time. A hard-coded title array
 * is chosen by country code, with a map from title to web address and, for ES and IC, a map from
 * title to string resource. DisplayData walks the chosen titles, pairs each with an address or a
 * resource id, and adds a clickable row plus a divider for it to llDataHolder. Tapping a row
 * passes its SupportData to SupportDataClickListener under the "Buying" section. SetupActivity
 * must run before DisplayData because it fills the arrays, maps and row background.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Support help buying activity
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class SupportHelpBuyingActivity : BaseActivity
    {
        #region Members
        TextView txtSubTitleTextView;
        LinearLayout llDataHolder;
        List<SupportData> supportDataList;
        /// <summary>
        /// Resource id of the theme's selectable-item background, read in SetupActivity and applied
        /// to every row so taps give visual feedback.
        /// </summary>
        int backGroundResource;

        //Support Help buying questions string array
        string[] supportBuyingQuestions;
        /// <summary>
        /// Per-country titles, of which ES and IC share identical lists. Each title is also the key
        /// into the two maps, so it must match its key exactly.
        /// </summary>
        string[] UKSupportBuyingQuestions;
        string[] INSupportBuyingQuestions;
        string[] ESSupportBuyingQuestions;
        string[] ICSupportBuyingQuestions;
        string[] AUSupportBuyingQuestions;
        string[] IESupportBuyingQuestions;

        //Support Help buying question and Url
        Dictionary<string, string> DictSupportBuyingUrls;

        //Support Help buying question and Resource id
        Dictionary<string, int> DictSupportBuyingResourceIds;
        #endregion

        #region Overrides

        //Define layout for this activity
        protected override int layoutResource => Resource.Layout.activity_support_help_buying;

        //Define screen name
        protected override string screenName => "Support Help Buying Screen";

        /// <summary>
        /// Method which call at activity create
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();

            InitVariables();

            SetupActivity();

            DisplayData();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Bind all UI element here
        /// </summary>
        void FindControls()
        {
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitle);
            llDataHolder = FindViewById<LinearLayout>(Resource.Id.llDataHolder);
        }

        /// <summary>
        /// Initialize all veriable here
        /// </summary>
        void InitVariables()
        {
            supportDataList = new List<SupportData>();
        }

        /// <summary>
        /// This method use for setup activity thinks like aler, custome adapter, custome listner any thinks related to bussness logic
        /// </summary>
        void SetupActivity()
        {
            txtSubTitleTextView.SetText(Common.GetStringResource(this, Resource.String.lblSupportHelp), TextView.BufferType.Normal);

            //string array for multi country
            UKSupportBuyingQuestions = new string[] { "General", "Payment", "Order Tracking", "Delivery Policy", "Overdue Delivery", "Returns Policy", "Cancelling an Order", "Returning Your Order", "Products" };
            INSupportBuyingQuestions = new string[] { "General Questions", "Products", "Miscellaneous Questions", "Membership Requirements" };
            ESSupportBuyingQuestions = new string[] { "Preguntas Generales", "Rastreo del Pedido", "Política de Entrega", "Retraso en el Reparto", "Política de Devolución", "Cancelación de un Pedido", "Productos", "Preguntas Varias" };
            ICSupportBuyingQuestions = new string[] { "Preguntas Generales", "Rastreo del Pedido", "Política de Entrega", "Retraso en el Reparto", "Política de Devolución", "Cancelación de un Pedido", "Productos", "Preguntas Varias" };
            AUSupportBuyingQuestions = new string[] { "General Questions", "Order Tracking", "Delivery Policy", "Overdue Delivery", "Returns Policy", "Cancelling an Order", "Products", "Miscellaneous Questions" };
            IESupportBuyingQuestions = new string[] { "General Questions", "Payments", "Order Tracking", "Delivery Policy", "Returns Policy", "Cancelling my Order", "Products", "Miscellaneous Questions" };
            DictSupportBuyingUrls = new Dictionary<string, string>();
            // Most addresses put the lower-cased country code in the host name, while a few are
            // fixed to one country's host. Dictionary.Add throws on a duplicate key, so each title
            // may be added only once.
            DictSupportBuyingUrls.Add("Products", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/products");
            DictSupportBuyingUrls.Add("General Questions", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/generalQuestionsbuyhelp");
            DictSupportBuyingUrls.Add("Order Tracking", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/orderTracking");
            DictSupportBuyingUrls.Add("Delivery Policy", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/deliveryPolicy");
            DictSupportBuyingUrls.Add("Overdue Delivery", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/overdueDelivery");
            DictSupportBuyingUrls.Add("Returns Policy", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/returnsPolicy");
            DictSupportBuyingUrls.Add("Cancelling an Order", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/cancellingOrder");
            DictSupportBuyingUrls.Add("Miscellaneous Questions", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/miscellaneousQuestions");
            DictSupportBuyingUrls.Add("General", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/generalQuestionsbuyhelp");
            DictSupportBuyingUrls.Add("Payment", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/paymentBuyHelp");
            DictSupportBuyingUrls.Add("Payments", "https://ie.m.shop.example/support/paymentBuyHelp");
            DictSupportBuyingUrls.Add("Cancelling my Order", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/cancellingOrder");
            DictSupportBuyingUrls.Add("Returning Your Order", "https://uk.m.shop.example/help/buy/order/return");
            DictSupportBuyingUrls.Add("Membership Requirements", "https://in.m.shop.example/support/membershipRequirements");
            DictSupportBuyingUrls.Add("Preguntas Generales", "https://es.m.shop.example/support/generalQuestionsbuyhelp");
            DictSupportBuyingUrls.Add("Rastreo del Pedido", "https://es.m.shop.example/support/orderTracking");
            DictSupportBuyingUrls.Add("Política de Entrega", "https://es.m.shop.example/support/deliveryPolicy");
            DictSupportBuyingUrls.Add("Retraso en el Reparto", "https://es.m.shop.example/support/overdueDelivery");
            DictSupportBuyingUrls.Add("Política de Devolución", "https://es.m.shop.example/support/returnsPolicy");
            DictSupportBuyingUrls.Add("Cancelación de un Pedido", "https://es.m.shop.example/support/cancellingOrder");
            DictSupportBuyingUrls.Add("Productos", "https://es.m.shop.example/support/products");
            DictSupportBuyingUrls.Add("Preguntas Varias", "https://es.m.shop.example/support/miscellaneousQuestions");

            //ResourceId added to show this string without link For Spain Locale Only
            DictSupportBuyingResourceIds = new Dictionary<string, int>();
            // Only the ES and IC titles have entries here; for those codes DisplayData uses this
            // map instead of the addresses.
            DictSupportBuyingResourceIds.Add("Preguntas Generales", Resource.String.supportBuyGenHelp);
            DictSupportBuyingResourceIds.Add("Rastreo del Pedido", Resource.String.supportBuyOrderTracking);
            DictSupportBuyingResourceIds.Add("Política de Entrega", Resource.String.supportBuyDeliveryPolicy);
            DictSupportBuyingResourceIds.Add("Retraso en el Reparto", Resource.String.supportBuyOverdueDelivery);
            DictSupportBuyingResourceIds.Add("Política de Devolución", Resource.String.supportBuyReturnsPolicy);
            DictSupportBuyingResourceIds.Add("Cancelación de un Pedido", Resource.String.supportBuyCancellingOrder);
            DictSupportBuyingResourceIds.Add("Productos", Resource.String.supportBuyProducts);
            DictSupportBuyingResourceIds.Add("Preguntas Varias", Resource.String.supportBuyMiscellaneousQuestions);

            // Reads SelectableItemBackground from the current theme; GetResourceId yields 0 if the
            // theme does not set it, and the TypedArray must be recycled after use.
            int[] attrs = new int[] { Android.Resource.Attribute.SelectableItemBackground };
            TypedArray typedArray = ObtainStyledAttributes(attrs);
            backGroundResource = typedArray.GetResourceId(0, 0);
            typedArray.Recycle();

            //Condition for multi country
            switch (IxtaLialication.Current.CountryCode)
            {
                // Each case selects one of the per-country arrays, and DisplayData requires one of
                // them to have been chosen.
                case "UK":
                    supportBuyingQuestions = UKSupportBuyingQuestions;
                    break;
                case "IN":
                    supportBuyingQuestions = INSupportBuyingQuestions;
                    break;
                case "ES":
                    supportBuyingQuestions = ESSupportBuyingQuestions;
                    break;
                case "IC":
                    supportBuyingQuestions = ICSupportBuyingQuestions;
                    break;
                case "AU":
                    supportBuyingQuestions = AUSupportBuyingQuestions;
                    break;
                case "IE":
                    supportBuyingQuestions = IESupportBuyingQuestions;
                    break;
            }
        }

        /// <summary>
        /// Create UI elements and add in listview for display support items
        /// </summary>
        void DisplayData()
        {
            // Both values are declared outside the loop. For ES and IC every item therefore keeps
            // the empty link, and for the other codes the resource id stays 0.
            string QuestionLink = "";
            int QuestionResourceId = 0;
            // Example: for IN the four titles give four rows, and "Membership Requirements" maps
            // to its fixed address. A title absent from the map would carry the title itself as
            // its URL.
            foreach (string questionList in supportBuyingQuestions.ToList())
            {
                // Each title gets its own set of views, so rows share no view instances.
                SupportUIElements supportUIElements = new SupportUIElements();

                if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
                {
                    QuestionResourceId = GetSupportBuyingResourceID(questionList);
                }
                else
                {
                    QuestionLink = GetSupportBuyingURL(questionList);
                }

                SupportData supportData = new SupportData
                {
                    Title = questionList,
                    URL = QuestionLink,
                    ResourceId = QuestionResourceId
                };

                this.supportDataList.Add(supportData);

                // The views and click listener are created first; only then is the text set and
                // the pair added to the holder.
                InitializeViews(supportData, supportUIElements);
                UpdateSupportScreenUI(supportData, supportUIElements);
            }
        }

        /// <summary>
        /// UI elements creation for support
        /// </summary>
        void InitializeViews(SupportData supportData, SupportUIElements uiElements)
        {
            //Header Title View
            uiElements.titleGeneral = new TextView(this);
            uiElements.titleGeneral.Gravity = GravityFlags.Left;
            uiElements.titleGeneral.SetTextColor(Android.Graphics.Color.Rgb(99, 160, 252));
            uiElements.titleGeneral.TextSize = 15.2f;
            uiElements.titleGeneral.Clickable = true;
            uiElements.titleGeneral.Focusable = true;
            // Converts 16 dp horizontal and 8 dp vertical padding to pixels for the device
            // density.
            uiElements.titleGeneral.SetPadding(Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 8), Common.GetPixelValueForDp(this, 16), Common.GetPixelValueForDp(this, 8));
            // Long titles wrap to at most two lines and end in an ellipsis.
            uiElements.titleGeneral.SetMaxLines(2);
            uiElements.titleGeneral.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
            // The four arguments are left, top, right and bottom, so the forward arrow sits on the
            // right of the title.
            uiElements.titleGeneral.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_arrow_forward, 0);
            uiElements.titleGeneral.SetBackgroundResource(backGroundResource);
            uiElements.horizontalDividerViewGeneral = new View(this);
            // The divider spans the full width and is 1 dp tall once converted to pixels.
            uiElements.horizontalDividerViewGeneral.LayoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, Common.GetPixelValueForDp(this, 1));
            uiElements.horizontalDividerViewGeneral.SetBackgroundColor(Android.Graphics.Color.ParseColor("#ededed"));
            // The listener receives the section name and this row's SupportData, and it decides
            // what screen opens.
            uiElements.titleGeneral.SetOnClickListener(new SupportDataClickListener("Buying", this, supportData));
        }

        /// <summary>
        /// Add all UI elements in main activity layout
        /// </summary>
        void UpdateSupportScreenUI(SupportData supportData, SupportUIElements uiElements)
        {
            //Assign values to UI controls
            uiElements.titleGeneral.Text = supportData.Title;
            // add listing of UI views in actual activity
            //General ui elements
            llDataHolder.AddView(uiElements.titleGeneral);
            // A divider follows each title, so the holder alternates title and divider in the
            // order the titles were added.
            llDataHolder.AddView(uiElements.horizontalDividerViewGeneral);
        }

        /// <summary>
        /// Fetch Support Help buying urls per question from the dictionary
        /// </summary>
        /// <param name="question">Question for support help buying</param>
        private string GetSupportBuyingURL(string question)
        {
            // An unknown title returns the title itself instead of an address.
            string url;
            if (DictSupportBuyingUrls.TryGetValue(question, out url))
            {
                return url;
            }
            return question;
        }

        /// <summary>
        /// Fetch Support Help buying resourceID per question from the dictionary
        /// </summary>
        /// <param name="question">Question for support help buying</param>
        private int GetSupportBuyingResourceID(string question)
        {
            // An unknown title returns 0, the same value that rows outside ES and IC carry.
            int url;
            if (DictSupportBuyingResourceIds.TryGetValue(question, out url))
            {
                return url;
            }
            return 0;
        }
        #endregion
    }
}
