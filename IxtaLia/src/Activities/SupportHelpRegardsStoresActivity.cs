/*
 * Builds the stores help list for the current country. SetupActivity fills the per-country title
 * arrays and two lookup tables, then picks one array by country code. DisplayData turns each title
 * into a SupportData, carrying a raw resource id for ES and IC or a URL otherwise, and adds one
 * tappable row per title. Each row's SupportDataClickListener is tagged "Stores", so a tap opens
 * the stores question screen with that SupportData as JSON. The four steps in OnCreate must keep
 * their order, since each later step reads fields an earlier one sets.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class SupportHelpRegardsStoresActivity : BaseActivity
    {
        private TextView txtSubTitleTextView;

        private LinearLayout llDataHolder;

        /// <summary>
        /// Receives every SupportData built by DisplayData in display order; InitVariables creates
        /// it empty, so it must run before DisplayData.
        /// </summary>
        private List<SupportData> supportDataList;

        /// <summary>
        /// Theme's selectable-item background id, resolved once in SetupActivity and set on every
        /// row; 0 if the theme yields none.
        /// </summary>
        private int backGroundResource;

        /// <summary>
        /// The array actually displayed; SetupActivity points it at one of the seven per-country
        /// arrays below.
        /// </summary>
        private string[] supportStoreQuestions;

        private string[] UKSupportStoreQuestions;

        private string[] INSupportStoreQuestions;

        private string[] ESSupportStoreQuestions;

        private string[] ICSupportStoreQuestions;

        private string[] AUSupportStoreQuestions;

        private string[] IESupportStoreQuestions;

        private string[] USSupportStoreQuestions;

        /// <summary>
        /// Title to SupportData.URL value, consulted only for countries other than ES and IC;
        /// unmatched titles fall back to the title text.
        /// </summary>
        private Dictionary<string, string> DictSupportStoreUrls;

        /// <summary>
        /// Spanish title to raw resource id, consulted only for ES and IC; unmatched titles give 0.
        /// </summary>
        private Dictionary<string, int> DictSupportStoreResourceIds;

        protected override int layoutResource => Resource.Layout.support_help_stores_activity_layout;

        protected override string screenName => "Support Help Regards Stores Screen";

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
            // Each array sets both which rows appear and their order; a title must also be a key
            // in the table its country consults, or it gets the fallback value.
            UKSupportStoreQuestions = new string[4]
            {
                "General Questions",
                "Product Questions",
                "Membership Requirements",
                "Miscellaneous Questions"
            };
            INSupportStoreQuestions = new string[5]
            {
                "About JalteNor",
                "General Questions",
                "Product Questions",
                "Membership Questions",
                "Miscellaneous Questions"
            };
            ESSupportStoreQuestions = new string[4]
            {
                "Preguntas Generales",
                "Preguntas sobre productos",
                "Preguntas varias",
                "Requisitos para hacerse Socio"
            };
            // Same four titles as ES in a different order, so the two countries list them
            // differently.
            ICSupportStoreQuestions = new string[4]
            {
                "Preguntas Generales",
                "Preguntas sobre productos",
                "Requisitos para hacerse Socio",
                "Preguntas varias"
            };
            AUSupportStoreQuestions = new string[5]
            {
                "About JalteNor",
                "General Questions",
                "Product Questions",
                "Membership Questions",
                "Miscellaneous Questions"
            };
            IESupportStoreQuestions = new string[5]
            {
                "About JalteNor",
                "General Questions",
                "Product Questions",
                "Membership Questions",
                "Miscellaneous Questions"
            };
            USSupportStoreQuestions = new string[4] { "General Questions", "Product Questions", "Membership Questions", "Miscellaneous Questions" };
            // Entries are built when SetupActivity runs, with the lower-cased country code as the
            // first host label, so "AU" gives a host starting "au.". The Spanish entries and
            // "Membership Requirements" use fixed hosts instead. The about entry stores a marker
            // that SupportDataClickListener checks, not an address. A duplicate key makes this
            // initializer throw ArgumentException.
            DictSupportStoreUrls = new Dictionary<string, string>
            {
                {
                    "General Questions",
                    "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/storeGeneralQuestions"
                },
                {
                    "Product Questions",
                    "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/storeProductQuestion"
                },
                {
                    "Miscellaneous Questions",
                    "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/storeHelpMiscellaneousQuestions"
                },
                {
                    "Membership Questions",
                    "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/membershipRequirements"
                },
                {
                    "Membership Requirements",
                    "https://uk.m.lanrania.com/support/membershipRequirements"
                },
                {
                    "About JalteNor",
                    "AboutJalteNor"
                },
                {
                    "Preguntas Generales",
                    "https://es.m.lanrania.com/support/storeGeneralQuestions"
                },
                {
                    "Preguntas sobre productos",
                    "https://es.m.lanrania.com/support/storeProductQuestion"
                },
                {
                    "Preguntas varias",
                    "https://es.m.lanrania.com/support/membershipRequirements"
                },
                {
                    "Requisitos para hacerse Socio",
                    ""
                }
            };
            // These four keys are exactly the ES and IC titles, so every row in those countries
            // finds an entry.
            DictSupportStoreResourceIds = new Dictionary<string, int>
            {
                {
                    "Preguntas Generales",
                    Resource.Raw.es_support_storeGeneralQuestions
                },
                {
                    "Preguntas sobre productos",
                    Resource.Raw.es_support_storeProductQuestions
                },
                {
                    "Preguntas varias",
                    Resource.Raw.es_support_storehelpMiscellaneousQuestions
                },
                {
                    "Requisitos para hacerse Socio",
                    Resource.Raw.es_support_membershipRequirements
                }
            };
            // Requests a single theme attribute, so index 0 is the only slot; GetResourceId
            // defaults to 0, and Recycle must come after the id is read.
            int[] attrs = new int[1] { Android.Resource.Attribute.SelectableItemBackground };
            TypedArray typedArray = ObtainStyledAttributes(attrs);
            backGroundResource = typedArray.GetResourceId(0, 0);
            typedArray.Recycle();
            string countryCode = IxtaLialication.Current.CountryCode;
            // Switch matching is exact and case-sensitive, so only these seven upper-case codes
            // select a list, while the URL table uses the lower-cased form.
            switch (countryCode)
            {
                case "UK":
                    supportStoreQuestions = UKSupportStoreQuestions;
                    break;
                case "IN":
                    supportStoreQuestions = INSupportStoreQuestions;
                    break;
                case "ES":
                    supportStoreQuestions = ESSupportStoreQuestions;
                    break;
                case "IC":
                    supportStoreQuestions = ICSupportStoreQuestions;
                    break;
                case "AU":
                    supportStoreQuestions = AUSupportStoreQuestions;
                    break;
                case "IE":
                    supportStoreQuestions = IESupportStoreQuestions;
                    break;
                case "US":
                    supportStoreQuestions = USSupportStoreQuestions;
                    break;
            }
        }

        private void DisplayData()
        {
            // Declared once and never reset. Because the country code stays the same through the
            // loop, ES and IC rows keep URL as "" and the other countries keep ResourceId at 0.
            string url = "";
            int resourceID = 0;
            foreach (string question in supportStoreQuestions.ToList())
            {
                SupportUIElements uiElements = new SupportUIElements();
                // Example: under "IC", "Preguntas varias" gets its raw resource id with URL "";
                // under "US", "Product Questions" gets the "us."-prefixed address with ResourceId
                // 0.
                if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
                {
                    resourceID = GetSupportStoreResourceID(question);
                }
                else
                {
                    url = GetSupportStoreURLs(question);
                }

                SupportData supportData = new SupportData
                {
                    Title = question,
                    URL = url,
                    ResourceId = resourceID
                };
                supportDataList.Add(supportData);
                // InitializeViews must run first, because UpdateSupportScreenUI reads the TextView
                // and divider it creates.
                InitializeViews(supportData, uiElements);
                UpdateSupportScreenUI(supportData, uiElements);
            }
        }

        /// <summary>
        /// Builds one row. The TextView is clickable and focusable, keeps at most two lines with an
        /// ellipsis at the end, and shows an arrow drawable on its right edge. A full-width
        /// divider, one dp-derived unit high, follows it. The listener captures this row's own
        /// SupportData.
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
            uiElements.horizontalDividerViewGeneral = new View(this);
            // -1 is the platform's MATCH_PARENT, so the divider spans the container width.
            uiElements.horizontalDividerViewGeneral.LayoutParameters = new TableRow.LayoutParams(-1, Common.GetPixelValueForDp(this, 1f));
            uiElements.horizontalDividerViewGeneral.SetBackgroundColor(Color.ParseColor("#ededed"));
            // With the "Stores" title, every tap except the marker row opens
            // SupportHelpStoresQuestionsActivity.
            uiElements.titleGeneral.SetOnClickListener(new SupportDataClickListener("Stores", this, supportData));
        }

        /// <summary>
        /// Appends the title and then its divider, so the container holds pairs: four titles give
        /// eight child views.
        /// </summary>
        private void UpdateSupportScreenUI(SupportData supportData, SupportUIElements uiElements)
        {
            uiElements.titleGeneral.Text = supportData.Title;
            llDataHolder.AddView(uiElements.titleGeneral);
            llDataHolder.AddView(uiElements.horizontalDividerViewGeneral);
        }

        /// <summary>
        /// Returns the mapped value, or the title itself when unmapped, so an unknown title is
        /// passed on as the URL text.
        /// </summary>
        private string GetSupportStoreURLs(string question)
        {
            string value;
            return DictSupportStoreUrls.TryGetValue(question, out value)
                ? value
                : question;
        }

        /// <summary>
        /// Returns 0 for a title with no entry, the value SupportData treats as unused.
        /// </summary>
        private int GetSupportStoreResourceID(string question)
        {
            int value;
            if (DictSupportStoreResourceIds.TryGetValue(question, out value))
            {
                return value;
            }

            return 0;
        }
    }
}
