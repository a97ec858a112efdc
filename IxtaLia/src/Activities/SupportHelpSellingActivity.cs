/*
 * Builds the selling help list for the current country. The steps mirror the stores list: views
 * are found, the row list is created, and per-country title arrays and URL and raw-resource tables
 * are filled. One array is chosen by country code, and each title becomes a row. ES and IC rows
 * carry a raw resource id, while other countries carry a URL or marker. Taps go through
 * SupportDataClickListener tagged "Selling", which opens the selling question screen with the
 * row's SupportData as JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class SupportHelpSellingActivity : BaseActivity
    {
        private TextView txtSubTitleTextView;

        private LinearLayout llDataHolder;

        /// <summary>
        /// Filled by DisplayData with one SupportData per displayed title, in order; InitVariables
        /// must create it first.
        /// </summary>
        private List<SupportData> supportDataList;

        /// <summary>
        /// Pressed-state background resolved from the theme in SetupActivity and reused for every
        /// row; 0 when unresolved.
        /// </summary>
        private int backGroundResource;

        /// <summary>
        /// The displayed array, chosen by country in SetupActivity from the seven arrays below.
        /// </summary>
        private string[] supportSellingQuestions;

        private string[] UKSupportSellingQuestions;

        private string[] INSupportSellingQuestions;

        private string[] ESSupportSellingQuestions;

        private string[] ICSupportSellingQuestions;

        private string[] AUSupportSellingQuestions;

        private string[] IESupportSellingQuestions;

        private string[] USSupportSellingQuestions;

        /// <summary>
        /// Title to URL or marker for countries other than ES and IC; a missing title falls back to
        /// itself.
        /// </summary>
        private Dictionary<string, string> DictSupportSellingUrls;

        /// <summary>
        /// Raw resource ids for the Spanish titles, read only for ES and IC; missing titles give 0.
        /// </summary>
        private Dictionary<string, int> DictSupportSellingResourceIds;

        protected override int layoutResource => Resource.Layout.support_help_selling_activity_layout;

        protected override string screenName => "Support Help Selling Screen";

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            SetupActivity();
            DisplayData();
        }

        private void FindControls()
        {
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitleTextView);
            llDataHolder = FindViewById<LinearLayout>(Resource.Id.llDataHolder);
        }

        private void InitVariables()
        {
            supportDataList = new List<SupportData>();
        }

        private void SetupActivity()
        {
            txtSubTitleTextView.Text = Common.GetStringResource(this, Resource.String.jaltenor_support_centre);
            // UK and IE share identical lists, and US differs only in its first title "General",
            // which has its own entry with a fixed "us." host.
            UKSupportSellingQuestions = new string[6] { "General Questions", "Payment Questions", "Questions about the buying process", "Order Questions", "Shipping Questions", "Donations" };
            INSupportSellingQuestions = new string[5] { "About JalteNor", "General Questions", "Payment Questions", "What JalteNor will buy", "Order Questions" };
            // ES and IC list the same five titles in the same order, and all five have raw
            // resource entries.
            ESSupportSellingQuestions = new string[5] { "Preguntas Generales", "Preguntas sobre Pagos", "Los artículos que JalteNor compra", "Preguntas sobre Pedidos", "Preguntas sobre Envío" };
            ICSupportSellingQuestions = new string[5] { "Preguntas Generales", "Preguntas sobre Pagos", "Los artículos que JalteNor compra", "Preguntas sobre Pedidos", "Preguntas sobre Envío" };
            AUSupportSellingQuestions = new string[6] { "General Questions", "Payment Questions", "What JalteNor will buy", "Order Questions", "Shipping Questions", "Donations" };
            IESupportSellingQuestions = new string[6] { "General Questions", "Payment Questions", "Questions about the buying process", "Order Questions", "Shipping Questions", "Donations" };
            USSupportSellingQuestions = new string[6] { "General", "Payment Questions", "Questions about the buying process", "Order Questions", "Shipping Questions", "Donations" };
            // Built at SetupActivity time with the lower-cased country code as the host prefix, so
            // "IN" gives "in.". "What ... will buy" and "Questions about the buying process"
            // resolve to the same path. The about entry is the marker SupportDataClickListener
            // routes to AboutUsActivity. A repeated key throws ArgumentException here.
            DictSupportSellingUrls = new Dictionary<string, string>
            {
                { "General Questions", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/generalQuestions" },
                { "Payment Questions", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/paymentQuestions" },
                { "Order Questions", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/orderQuestions" },
                { "What JalteNor will buy", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/whatLanraNia" },
                { "Shipping Questions", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/shippingQuestions" },
                { "Donations", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/donations" },
                { "Questions about the buying process", "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/whatLanraNia" },
                { "About JalteNor", "AboutJalteNor" },
                { "Preguntas Generales", "https://es.m.lanrania.com/support/generalQuestions" },
                { "Preguntas sobre Pagos", "https://es.m.lanrania.com/support/paymentQuestions" },
                { "Los artículos que JalteNor compra", "https://es.m.lanrania.com/support/whatLanraNia" },
                { "Preguntas sobre Pedidos", "https://es.m.lanrania.com/support/orderQuestions" },
                { "Preguntas sobre Envío", "https://es.m.lanrania.com/support/shippingQuestions" },
                { "General", "https://us.m.lanrania.com/support/generalQuestions" }
            };
            DictSupportSellingResourceIds = new Dictionary<string, int>
            {
                { "Preguntas Generales", Resource.Raw.es_support_generalQuestions },
                { "Preguntas sobre Pagos", Resource.Raw.es_support_paymentQuestions },
                { "Los artículos que JalteNor compra", Resource.Raw.es_support_whatLanraNia },
                { "Preguntas sobre Pedidos", Resource.Raw.es_support_orderQuestions },
                { "Preguntas sobre Envío", Resource.Raw.es_support_shippingQuestions }
            };
            // Only one attribute is requested, so the id sits at index 0; Recycle releases the
            // TypedArray and must follow the read.
            int[] attrs = new int[1]
            {
                Android.Resource.Attribute.SelectableItemBackground
            };
            TypedArray typedArray = ObtainStyledAttributes(attrs);
            backGroundResource = typedArray.GetResourceId(0, 0);
            typedArray.Recycle();
            string countryCode = IxtaLialication.Current.CountryCode;
            // Exact, case-sensitive match: only these seven upper-case codes choose a list.
            switch (countryCode)
            {
                case "UK":
                    supportSellingQuestions = UKSupportSellingQuestions;
                    break;
                case "IN":
                    supportSellingQuestions = INSupportSellingQuestions;
                    break;
                case "ES":
                    supportSellingQuestions = ESSupportSellingQuestions;
                    break;
                case "IC":
                    supportSellingQuestions = ICSupportSellingQuestions;
                    break;
                case "AU":
                    supportSellingQuestions = AUSupportSellingQuestions;
                    break;
                case "IE":
                    supportSellingQuestions = IESupportSellingQuestions;
                    break;
                case "US":
                    supportSellingQuestions = USSupportSellingQuestions;
                    break;
            }
        }

        private void DisplayData()
        {
            // Kept outside the loop and not reset. Since the country code holds steady through the
            // loop, only one of these is ever assigned and the other stays "" or 0.
            string url = "";
            int resourceID = 0;
            foreach (string question in supportSellingQuestions.ToList())
            {
                SupportUIElements uiElements = new SupportUIElements();
                // Example: under "ES", "Preguntas sobre Pagos" gets its raw resource id with URL
                // ""; under "UK", "Donations" gets the "uk."-prefixed address with ResourceId 0.
                if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
                {
                    resourceID = GetSupportSellingResourceID(question);
                }
                else
                {
                    url = GetSupportSellingURL(question);
                }
                SupportData supportData = new SupportData
                {
                    Title = question,
                    URL = url,
                    ResourceId = resourceID
                };
                supportDataList.Add(supportData);
                // Order matters, because UpdateSupportScreenUI uses the views InitializeViews
                // creates.
                InitializeViews(supportData, uiElements);
                UpdateSupportScreenUI(supportData, uiElements);
            }
        }

        /// <summary>
        /// Creates one row: a two-line ellipsized clickable title with a right arrow and themed
        /// background, and a 1 dp full-width divider. Both are stored in uiElements, and the
        /// listener is bound to this row's SupportData.
        /// </summary>
        private void InitializeViews(SupportData supportData, SupportUIElements uiElements)
        {
            uiElements.titleGeneral = new TextView(this);
            uiElements.titleGeneral.Gravity = GravityFlags.Left;
            uiElements.titleGeneral.SetTextColor(Color.Rgb(99, 160, 252));
            uiElements.titleGeneral.TextSize = 15.2f;
            uiElements.titleGeneral.Clickable = true;
            uiElements.titleGeneral.Focusable = true;
            uiElements.titleGeneral.SetPadding(Common.GetPixelValueForDp(this, 16f), Common.GetPixelValueForDp(this, 8f), Common.GetPixelValueForDp(this, 16f), Common.GetPixelValueForDp(this, 8f));
            uiElements.titleGeneral.SetMaxLines(2);
            uiElements.titleGeneral.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
            uiElements.titleGeneral.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.arrow_white_right, 0);
            uiElements.titleGeneral.SetBackgroundResource(backGroundResource);
            uiElements.horizontalDividerViewGeneral = new global::Android.Views.View(this);
            // -1 is MATCH_PARENT, giving the divider the container's full width.
            uiElements.horizontalDividerViewGeneral.LayoutParameters = new TableRow.LayoutParams(-1, Common.GetPixelValueForDp(this, 1f));
            uiElements.horizontalDividerViewGeneral.SetBackgroundColor(Color.ParseColor("#ededed"));
            // With the "Selling" title, every tap except the marker row opens
            // SupportHelpSellingQuestionsActivity.
            uiElements.titleGeneral.SetOnClickListener(new SupportDataClickListener("Selling", this, supportData));
        }

        /// <summary>
        /// Adds the title and then the divider; a six-title list yields twelve child views.
        /// </summary>
        private void UpdateSupportScreenUI(SupportData supportData, SupportUIElements uiElements)
        {
            uiElements.titleGeneral.Text = supportData.Title;
            llDataHolder.AddView(uiElements.titleGeneral);
            llDataHolder.AddView(uiElements.horizontalDividerViewGeneral);
        }

        /// <summary>
        /// Gives the mapped value, or the title itself when no entry exists.
        /// </summary>
        private string GetSupportSellingURL(string question)
        {
            string value;
            return DictSupportSellingUrls.TryGetValue(question, out value)
                ? value
                : question;
        }

        /// <summary>
        /// A missing title yields 0, which SupportData treats as no resource.
        /// </summary>
        private int GetSupportSellingResourceID(string question)
        {
            int value;
            if (DictSupportSellingResourceIds.TryGetValue(question, out value))
            {
                return value;
            }

            return 0;
        }
    }
}
