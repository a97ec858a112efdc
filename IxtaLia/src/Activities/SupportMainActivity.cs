/*
 * Runs a support contact screen that works in one of two modes, chosen from the current country
 * code: an embedded third-party contact form in a WebView, or a native form that is checked
 * locally and sent through ContentRepository.SendMessage. OnCreate runs FindControls, then
 * InitVariables, then SetupActivity, so views exist before adapters and WebView clients are
 * attached, and SetupActivity picks the address text and mode before LoadSupportForm builds the
 * page. The spinner handler sets selectedId and shows or hides the order-number and buy/sell
 * inputs, and ValidateUserMessage and SendUserMessage later read those. SupportWebViewClient hides
 * the progress bar when a page finishes and swaps the WebView for a tappable retry message when a
 * load fails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using IxtaLia.Helpers;
using RalriLin;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using Newtonsoft.Json;
using RalriLin.RepositoriesV1.Content;

// ReSharper disable once CheckNamespace
namespace IxtaLia.Activities
{
    /// <summary>
    /// SingleTop reuses the running instance when it is relaunched while on top of the stack, and
    /// StateHidden keeps the soft keyboard closed when the screen opens.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.StateHidden)]
    // ReSharper disable once IdentifierTypo
    public class SupportMainActivity : BaseActivity
    {
        private TextView txtSubTitleTextView;
        private TextView txtHelp;
        private TextView txtErrorMessage;
        private TextView wvSupportAddress;
        private EditText etxtCustyName;
        private EditText etxtCustyEmailAddress;
        private EditText etxtOrderNumber;
        private EditText etxtSubject;
        private EditText etxtMessage;
        private WebView wvSupportThirdPartyForm;
        private LinearLayout llMainLinearLayoutWithThirdPartyForm;
        private LinearLayout llMainLinearLayoutWithoutThirdPartyForm;
        private ProgressBar progressBar;
        private Spinner spSupportScreen;
        private RadioGroup radioGrpBuySellJaltenor; 
        private Button btnSendMessage;
        private ProgressDialog progressDialog;
        private RadioButton radiobtnBuyFromJaltenor;
        private RadioButton radiobtnSellToJaltenor;
        private TextInputLayout txtInputOrderNumber;
        /// <summary>
        /// Rebuilt on every LoadSupportForm call, so a retry always renders the current addressData
        /// and country code.
        /// </summary>
        private string htmlContent;
        /// <summary>
        /// Localized address text chosen in SetupActivity and inserted unescaped into the HTML, so
        /// any markup it holds is rendered.
        /// </summary>
        private string addressData;
        /// <summary>
        /// True means the WebView form is shown and the native inputs and send button are hidden;
        /// false means the reverse.
        /// </summary>
        private bool showThirdPartySupportForm;

        /// <summary>
        /// Holds the WebView's pending file-chooser callback from the moment the picker is launched
        /// until OnActivityResult delivers a result, then it is cleared.
        /// </summary>
        private IValueCallback valueCallBack;

        /// <summary>
        /// Request code that lets OnActivityResult recognise the file-picker result among other
        /// activity results.
        /// </summary>
        private static int FILECHOOSER_RESULTCODE = 1;
        
        /// <summary>
        /// Category id from 0 to 6 set by OnSupportSpinnerItemSelected and sent to SendMessage; 0
        /// means no recognised category.
        /// </summary>
        int selectedId = 0;

        /// <summary>
        /// Display text for each category, compared with the spinner's item text to decide the
        /// category; each category id is matched by two different entries, so both wordings lead to
        /// the same behaviour.
        /// </summary>
        private static readonly Dictionary<EnumSupportSpinnerCategory, string> DictionarySupportSpinnerCategory = new()
        {
            { EnumSupportSpinnerCategory.Seleccione, "Seleccione" },
            { EnumSupportSpinnerCategory.PedidoOnlineConsulta, "Pedido online / Consulta" },
            { EnumSupportSpinnerCategory.ConsultaDePreciosYStock, "Consulta de precios y stock" },
            { EnumSupportSpinnerCategory.PedidoDeTiendaConsulta, "Pedido de tienda / Consulta" },
            { EnumSupportSpinnerCategory.OpinionesRuegos, "Opiniones / Ruegos" },
            { EnumSupportSpinnerCategory.ConsultaSobrePrensaPublicidad, "Consulta sobre Prensa / Publicidad" },
            { EnumSupportSpinnerCategory.CancelaciónDelPedidoCambioDeDirección, "Cancelación del pedido / Cambio de dirección" },
            { EnumSupportSpinnerCategory.Consultassobretuspedidosenlinea, "Consultas sobre tus pedidos en linea" },
            { EnumSupportSpinnerCategory.Solicitapreciooconsultasobreexistencias, "Solicita precio o consulta sobre existencias" },
            { EnumSupportSpinnerCategory.Preguntassobrecomprasentienda, "Preguntas sobre compras en tienda" },
            { EnumSupportSpinnerCategory.Retroalimentación, "Retroalimentación" },
            { EnumSupportSpinnerCategory.PeriodicoPublicaciones, "Periodico & Publicaciones" },
            { EnumSupportSpinnerCategory.CancelarordenCambiodedirección, "Cancelar orden / Cambio de dirección" }
        };

        #region LifeCycle Methods

        protected override int layoutResource => Resource.Layout.support_activity;

        protected override string screenName => "Support Main Screen";

        /// <summary>
        /// The three setup steps depend on each other in this order: InitVariables uses views found
        /// by FindControls, and SetupActivity loads content into views configured by InitVariables.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
            SetupActivity();
        }

        /// <summary>
        /// Handlers are attached here and removed in OnPause, so each resume adds exactly one
        /// subscription per view; the null checks skip views absent from the layout.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (txtHelp != null)
            {
                txtHelp.Click += this.OnTextHelpClick;
            }

            if (txtErrorMessage != null)
            {
                txtErrorMessage.Click += this.OnErrorTextClick;
            }

            if (btnSendMessage != null)
            {
                btnSendMessage.Click += this.OnBtnSendMessageClick;
            }

            if (spSupportScreen != null)
            {
                spSupportScreen.ItemSelected += this.OnSupportSpinnerItemSelected;
            }
        }

        /// <summary>
        /// Mirrors OnResume so no click or selection is handled while the activity is paused.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (txtHelp != null)
            {
                txtHelp.Click -= this.OnTextHelpClick;
            }

            if (txtErrorMessage != null)
            {
                txtErrorMessage.Click -= this.OnErrorTextClick;
            }

            if (btnSendMessage != null)
            {
                btnSendMessage.Click -= this.OnBtnSendMessageClick;
            }

            if (spSupportScreen != null)
            {
                spSupportScreen.ItemSelected -= this.OnSupportSpinnerItemSelected;
            }
        }

        #endregion

        #region FindControls

        /// <summary>
        /// Looks up every view once; later methods other than OnResume and OnPause use these fields
        /// without null checks, so the layout must contain each id.
        /// </summary>
        private void FindControls()
        {
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
            wvSupportAddress = FindViewById<TextView>(Resource.Id.tvSupportAddress);
            wvSupportThirdPartyForm = FindViewById<WebView>(Resource.Id.wvSupportThirdPartyForm);
            spSupportScreen = FindViewById<Spinner>(Resource.Id.spSupportScreen);
            txtHelp = FindViewById<TextView>(Resource.Id.txtHelp);
            progressBar = FindViewById<ProgressBar>(Resource.Id.pgBar);
            txtErrorMessage = FindViewById<TextView>(Resource.Id.txtErrorMessage);
            llMainLinearLayoutWithThirdPartyForm = FindViewById<LinearLayout>(Resource.Id.llMainLinearLayoutWithThirdPartyForm);
            llMainLinearLayoutWithoutThirdPartyForm = FindViewById<LinearLayout>(Resource.Id.llMainLinearLayoutWithoutThirdPartyForm);
            etxtCustyName = FindViewById<EditText>(Resource.Id.etxtCustyName);
            etxtCustyEmailAddress = FindViewById<EditText>(Resource.Id.etxtCustyEmailAddress);
            etxtSubject = FindViewById<EditText>(Resource.Id.edtSubject);
            etxtMessage = FindViewById<EditText>(Resource.Id.edtMessage);
            etxtOrderNumber = FindViewById<EditText>(Resource.Id.etxtOrderNumber);
            radioGrpBuySellJaltenor = FindViewById<RadioGroup>(Resource.Id.radioGrpBuySellJaltenor);
            radiobtnBuyFromJaltenor = FindViewById<RadioButton>(Resource.Id.radiobtnBuyFromJaltenor);
            radiobtnSellToJaltenor = FindViewById<RadioButton>(Resource.Id.radiobtnSellToJaltenor);
            txtInputOrderNumber = FindViewById<TextInputLayout>(Resource.Id.txtInputOrderNumber);
            btnSendMessage = FindViewById<Button>(Resource.Id.btnSendMessage);
        }

        #endregion

        #region InitVariables

        /// <summary>
        /// Configures the sending dialog, the category spinner and the WebView before any content
        /// is loaded.
        /// </summary>
        private void InitVariables()
        {
            // The dialog cannot be dismissed by the user, so it stays up until the finally block
            // of SendUserMessage hides it.
            progressDialog = new ProgressDialog(this) { Indeterminate = true };
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.strSendingMessage));
            progressDialog.SetCancelable(false);

            // Items come from a string-array resource; position 0 is treated by
            // ValidateUserMessage as no category chosen.
            var spinnerArrayAdapter = ArrayAdapter.CreateFromResource(this, Resource.Array.support_spinner, Resource.Layout.support_spinner_item_layout);
            spinnerArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spSupportScreen.Adapter = spinnerArrayAdapter;
            
            // The embedded form depends on a script tag and an iframe, so JavaScript must be on
            // for it to render and work.
            wvSupportThirdPartyForm.Settings.JavaScriptEnabled = true;
            wvSupportThirdPartyForm.Settings.JavaScriptCanOpenWindowsAutomatically = true;

            // When the page asks for a file, the callback is stored and a system chooser limited
            // to image types is opened; the picked file comes back through OnActivityResult.
            FileChooserWebChromeClient webChromeClient = new FileChooserWebChromeClient(
               (callbackMsg, acceptType, capture) =>
               {
                   this.valueCallBack = callbackMsg;
                   Intent i = new Intent(Intent.ActionGetContent);
                   i.AddCategory(Intent.CategoryOpenable);
                   i.SetType("image/*");

                   StartActivityForResult(Intent.CreateChooser(i, "File Chooser"), FILECHOOSER_RESULTCODE);
               });
            wvSupportThirdPartyForm.SetWebChromeClient(webChromeClient);
            
            // The client gets the progress bar and error text so it can report page-load success
            // or failure on this screen.
            wvSupportThirdPartyForm.SetWebViewClient(new SupportWebViewClient(this, progressBar, txtErrorMessage));
        }
        #endregion
        
        /// <summary>
        /// Maps the two-letter country code to address text and mode; any code not listed, for
        /// example "FR", falls to the default branch with the WebView form shown, while "ES" gives
        /// the native form.
        /// </summary>
        private void SetupActivity()
        {
            txtSubTitleTextView.Text = Common.GetStringResource(this, Resource.String.request_help);

            switch (IxtaLialication.Current.CountryCode)
            {
                case "IN":
                    addressData = Common.GetStringResource(this, Resource.String.jaltenor_india);
                    showThirdPartySupportForm = true;
                    break;
                case "ES":
                    addressData = Common.GetStringResource(this, Resource.String.jaltenor_spain);
                    showThirdPartySupportForm = false;
                    break;
                case "MX":
                    addressData = Common.GetStringResource(this, Resource.String.jaltenor_mexico);
                    showThirdPartySupportForm = false;
                    break;
                case "IT":
                    addressData = Common.GetStringResource(this, Resource.String.jaltenor_italy);
                    showThirdPartySupportForm = false;
                    break;
                case "AU":
                    addressData = Common.GetStringResource(this, Resource.String.jaltenor_australia);
                    showThirdPartySupportForm = true;
                    break;
                case "IE":
                    addressData = Common.GetStringResource(this, Resource.String.jaltenor_ireland);
                    showThirdPartySupportForm = true;
                    break;
                default:
                    addressData = Common.GetStringResource(this, Resource.String.jaltenor_uk);
                    showThirdPartySupportForm = true;
                    break;
            }
            // Must run after the switch because it reads both addressData and
            // showThirdPartySupportForm.
            LoadSupportForm();
        }
        
        /// <summary>
        /// async void is needed to fit the Click event signature; SendUserMessage catches its own
        /// exceptions, so none escape this handler.
        /// </summary>
        private async void OnBtnSendMessageClick(object sender, EventArgs e)
        {
            if (ValidateUserMessage())
                await SendUserMessage();
        }

        private void OnTextHelpClick(object sender, EventArgs e)
        {
            var supportHelpActivityIntent = new Intent(Application.Context, typeof(SupportHelpActivity));
            StartActivity(supportHelpActivityIntent);
        }

        /// <summary>
        /// Handles only the file-chooser request; ParseResult turns the result code and intent into
        /// the selected URIs, or null when the picker was cancelled, and passing even the cancelled
        /// result completes the WebView's pending request.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            if (requestCode == FILECHOOSER_RESULTCODE)
            {
                if (null == valueCallBack) return;
                if (intent != null && (int)resultCode == (int)Result.Ok)
                    _ = intent.Data;
                valueCallBack.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult(Convert.ToInt32(resultCode), intent));
                valueCallBack = null;
            }
        }

        /// <summary>
        /// Retry path: restores the visibility that OnReceivedError changed, shows the progress bar
        /// again, clears the page and rebuilds the form.
        /// </summary>
        private void OnErrorTextClick(object sender, EventArgs e)
        {
            progressBar.Visibility = ViewStates.Visible;
            txtErrorMessage.Visibility = ViewStates.Gone;
            wvSupportThirdPartyForm.Visibility = ViewStates.Visible;
            // Loading about:blank first means SupportWebViewClient's OnPageFinished sees that URL
            // and leaves the progress bar visible until the real form finishes.
            wvSupportThirdPartyForm.LoadUrl("about:blank");
            LoadSupportForm();
        }

        /// <summary>
        /// Builds the page for the current mode and toggles the two layouts and the send button to
        /// match.
        /// </summary>
        private void LoadSupportForm()
        {
            if (this.showThirdPartySupportForm)
            {
                btnSendMessage.Visibility = ViewStates.Gone;
                llMainLinearLayoutWithoutThirdPartyForm.Visibility = ViewStates.Gone;
                llMainLinearLayoutWithThirdPartyForm.Visibility = ViewStates.Visible;

                // The iframe query string pre-fills a country custom field with the current
                // country code and disables editing of it; the &amp; entities decode to &
                // separators when the attribute is parsed.
                htmlContent = @"<html><head><style type=""text/css"" media=""screen, projection"">" +
                              "@import url(https://assets.freshdesk.com/widget/freshwidget.css);" +
                              "</style>" +
                              @"<script type=""text/javascript"" src=""https://assets.freshdesk.com/widget/freshwidget.js""></script> " +
                              "</head>" +
                              "<body style='margin:0;padding:0;'>" +

                              "<font color=\"#666666\" size=\"3px\" >" + addressData + "</font>" +
                              @"<hr size=""0.3"" color =""#EAEAEA"">" +
                              @"<iframe title=""Contact Form"" " +
                              @" class=""freshwidget-embedded-form"" " +
                              @" id=""freshwidget-embedded-form"" " +
                              " src=\"https://support-desk.example/widgets/feedback_widget/new?" +
                              "&amp;widgetType=embedded" +
                              "&amp;screenshot=no" +
                              "&amp;widgetView=no" +
                              "&amp;helpdesk_ticket[custom_field][country_409233]=" + IxtaLialication.Current.CountryCode +
                              "&amp;disable[custom_field][country_409233]=true" +
                              "&amp;searchArea=no\" " +
                              @" scrolling=""no"" height=""100%"" " +
                              @" width=""100%"" frameborder=""0"">" +
                              "</body>" +
                              "</html>";
                
                // SingleColumn layout makes the WebView fit content to the screen width instead of
                // needing horizontal scrolling.
                wvSupportThirdPartyForm.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
                // The page is passed base64-encoded, and the charset is given in the MIME type.
                wvSupportThirdPartyForm.LoadData(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(htmlContent)), "text/html; charset=UTF-8", "base64");
            }
            else
            {
                llMainLinearLayoutWithThirdPartyForm.Visibility = ViewStates.Gone;
                btnSendMessage.Visibility = ViewStates.Visible;
                llMainLinearLayoutWithoutThirdPartyForm.Visibility = ViewStates.Visible;

                htmlContent = @"<html><head><style type=""text/css"" media=""screen, projection"">" +
                              "</style>" +
                              "</head>" +
                              "<body style='margin:0;padding:0;'>" +

                              "<font color=\"#666666\" size=\"3px\" >" + addressData + "</font>" +
                              @"<hr size=""0.3"" color =""#EAEAEA"">" +
                              "</body>" +
                              "</html>";
                // In native mode only the address block is rendered, as styled text in a TextView
                // rather than in the WebView.
                wvSupportAddress.SetText(Html.FromHtml(htmlContent), TextView.BufferType.Normal);
                // No WebView load happens in this branch, so OnPageFinished never runs and the
                // progress bar has to be hidden here.
                progressBar.Visibility = ViewStates.Gone;
            }
        }
        
        /// <summary>
        /// Checks the native form in a fixed order and stops at the first failure, showing one
        /// toast for it; returns true only when every check passes.
        /// </summary>
        public bool ValidateUserMessage()
        {
            if (string.IsNullOrEmpty(etxtCustyName.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_name_required), ToastLength.Short);
                return false;
            }

            // The name pattern comes from Common.GetValidNameRegex and is matched against the
            // trimmed name.
            if (!new Regex(Common.GetValidNameRegex()).IsMatch(etxtCustyName.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_invalid_name_text), ToastLength.Short);
                return false;
            }

            // Empty text passes because IsDigitsOnly returns true for it, so a hidden or blank
            // order number is accepted; "12a" fails.
            if (!IsDigitsOnly(etxtOrderNumber.Text))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_invalid_order_number), ToastLength.Short);
                return false;
            }

            // Either failing the email check or being blank after trimming rejects the address.
            if (!Common.isValidEmail(etxtCustyEmailAddress.Text.Trim()) || String.IsNullOrEmpty(etxtCustyEmailAddress.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_input_valid_email), ToastLength.Short);
                return false;
            }

            // Position 0 is the placeholder item, so a category must be chosen before sending.
            if (spSupportScreen.SelectedItemPosition == 0)
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_places_does_not_fit), ToastLength.Short);
                return false;
            }


            if (string.IsNullOrEmpty(etxtSubject.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_subject), ToastLength.Short);
                return false;
            }

            if (string.IsNullOrEmpty(etxtMessage.Text.Trim()))
            {
                Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_message_required), ToastLength.Short);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the blocking dialog, sends the trimmed fields, then either opens the follow-up
        /// screen and clears the form or shows a failure toast; every exception becomes an
        /// indefinite snackbar with an OK action, and the dialog is hidden on every path.
        /// </summary>
        public async Task SendUserMessage()
        {            
            var snackbarMessage = "";

            try
            {
                RunOnUiThread(() => { progressDialog.Show(); });
                bool isPedidoOnline = true;
                bool isSellYourItem = false;
                // The buy/sell radio choice is read only when spinner position 1 is selected;
                // there, an unchecked buy button sets isSellYourItem.
                if (spSupportScreen.SelectedItemPosition == 1)
                {
                    if (radiobtnBuyFromJaltenor.Checked)
                    {
                        isPedidoOnline = true;
                    }
                    else
                    {
                        isSellYourItem = true;
                    }
                }

                // Arguments are passed in this order: name, email, selectedId, an empty string,
                // order number, the two flags, false, subject and message; a true result means the
                // message was accepted.
                if (await ContentRepository.SendMessage(etxtCustyName.Text.Trim(), etxtCustyEmailAddress.Text.Trim(), selectedId, "", etxtOrderNumber.Text.Trim(), isPedidoOnline, isSellYourItem, false, etxtSubject.Text.Trim(), etxtMessage.Text.Trim()))
                {
                    SupportData currentSupportData = new SupportData();
                    currentSupportData.ResourceId = Resource.String.tips_and_guidance;
                    currentSupportData.Title = "Soporte";
                    currentSupportData.URL = "";
                    Intent nextPageIntent = new Intent();

                    // SupportData travels as JSON under the "SupportData" extra, so the receiving
                    // activity must read and deserialize that same key.
                    var jsonObject = JsonConvert.SerializeObject(currentSupportData);
                    nextPageIntent = new Intent(this, typeof(SupportHelpSellingQuestionsActivity));
                    
                    nextPageIntent.PutExtra("SupportData", jsonObject);

                    StartActivity(nextPageIntent);
                    // Fields are cleared only after a successful send, so on failure the user
                    // keeps what was typed.
                    ClearAllFields();
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_support_message_thank_you), ToastLength.Long);
                }
                else
                {
                    Common.ShowToast(this, Common.GetStringResource(this, Resource.String.str_support_message_not_sent), ToastLength.Long);
                }
            }
            catch (TimeoutException)
            {
                snackbarMessage = Common.GetStringResource(this, Resource.String.str_server_error);
                Snackbar.Make(btnSendMessage, snackbarMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.str_snack_bar_OK_action), action =>
                    {
                        Common.HideSnackBar();
                    })
                    .Show();
            }
            catch (WebException)
            {
                // A WebException is split by a connectivity check: still online gives the timeout
                // message, offline gives the internet-error message.
                snackbarMessage = await Common.IsConnectedToInternet() ? Common.GetStringResource(this, Resource.String.str_request_timeout) : Common.GetStringResource(this, Resource.String.str_internet_error);

                Snackbar.Make(btnSendMessage, snackbarMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.str_snack_bar_OK_action), action =>
                    {
                        Common.HideSnackBar();
                    })
                    .Show();
            }
            catch (ApplicationException appEx)
            {
                // An ApplicationException's own message is shown to the user as is.
                snackbarMessage = appEx.Message;
                Snackbar.Make(btnSendMessage, snackbarMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.str_snack_bar_OK_action), action =>
                    {
                        Common.HideSnackBar();
                    })
                    .Show();
            }
            catch (Exception)
            {
                snackbarMessage = Common.GetStringResource(this, Resource.String.str_unknown_error);
                Snackbar.Make(btnSendMessage, snackbarMessage, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.str_snack_bar_OK_action), action =>
                    {
                        Common.HideSnackBar();
                    })
                    .Show();
            }
            finally
            {
                // Runs on success, failure and every caught exception, so the non-cancelable
                // dialog never stays on screen.
                RunOnUiThread(() => { progressDialog.Hide(); });
            }
        }

        /// <summary>
        /// Returns the native form to its starting state: empty texts, buy option checked, and the
        /// spinner back on the placeholder at position 0.
        /// </summary>
        private void ClearAllFields()
        {
            etxtCustyName.Text = "";
            etxtCustyEmailAddress.Text = "";
            etxtOrderNumber.Text = "";
            etxtSubject.Text = "";
            etxtMessage.Text = "";
            radiobtnBuyFromJaltenor.Checked = true;
            radiobtnSellToJaltenor.Checked = false;
            spSupportScreen.SetSelection(0);
        }

        /// <summary>
        /// Accepts only ASCII '0' to '9'; any other character, including non-ASCII digits, returns
        /// false, and an empty string returns true because the loop never runs.
        /// </summary>
        private bool IsDigitsOnly(String str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// Decides the category by comparing the selected item's text with the dictionary values,
        /// sets selectedId and shows only the inputs that category uses; every branch clears the
        /// order number so a hidden field cannot carry old text.
        /// </summary>
        private void OnSupportSpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The keyboard is closed whenever the category changes, since inputs may be hidden
            // under it.
            HideKeyboard(txtInputOrderNumber);
            
            // Id 1 is the only category that shows both the order number and the buy/sell radio
            // group.
            if (spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.PedidoOnlineConsulta) || spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.Consultassobretuspedidosenlinea))
            {
                selectedId = 1;
                txtInputOrderNumber.Visibility = ViewStates.Visible;
                etxtOrderNumber.Visibility = ViewStates.Visible;
                radioGrpBuySellJaltenor.Visibility = ViewStates.Visible;
                etxtOrderNumber.Text = "";
                // Resets the radio pair to buy each time this category is chosen, so
                // SendUserMessage starts from a known choice.
                radiobtnBuyFromJaltenor.Checked = true;
                radiobtnSellToJaltenor.Checked = false;
            }
            else if(spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.ConsultaDePreciosYStock) || spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.Solicitapreciooconsultasobreexistencias))
            {
                // Price and stock questions need no order number, so it is hidden and emptied.
                selectedId = 2;
                txtInputOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Text = "";
                radioGrpBuySellJaltenor.Visibility = ViewStates.Gone;
            }
            else if(spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.PedidoDeTiendaConsulta) || spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.Preguntassobrecomprasentienda))
            {
                // Store-purchase questions show the order number but not the buy/sell choice.
                selectedId = 3;
                txtInputOrderNumber.Visibility = ViewStates.Visible;
                etxtOrderNumber.Visibility = ViewStates.Visible;
                etxtOrderNumber.Text = "";
                radioGrpBuySellJaltenor.Visibility = ViewStates.Gone;
            }
            else if (spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.OpinionesRuegos) || spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.Retroalimentación))
            {
                // Feedback categories need no order number or buy/sell choice.
                selectedId = 4;
                txtInputOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Text = "";
                radioGrpBuySellJaltenor.Visibility = ViewStates.Gone;
            }
            else if (spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.ConsultaSobrePrensaPublicidad) || spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.PeriodicoPublicaciones))
            {
                // Press and publicity categories hide the same inputs as feedback but send id 5.
                selectedId = 5;
                txtInputOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Text = "";
                radioGrpBuySellJaltenor.Visibility = ViewStates.Gone;
            }
            else if(spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.CancelaciónDelPedidoCambioDeDirección) || spSupportScreen.GetItemAtPosition(e.Position).ToString() == GetSupportCategoryValue(EnumSupportSpinnerCategory.CancelarordenCambiodedirección))
            {
                // Cancellation and address-change requests show the order number because they
                // refer to an existing order.
                selectedId = 6;
                txtInputOrderNumber.Visibility = ViewStates.Visible;
                etxtOrderNumber.Visibility = ViewStates.Visible;
                etxtOrderNumber.Text = "";
                radioGrpBuySellJaltenor.Visibility = ViewStates.Gone;
            }
            else
            {
                // Any text that matches no mapping, such as the placeholder, sets id 0 and hides
                // every optional input.
                selectedId = 0;
                txtInputOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Visibility = ViewStates.Gone;
                etxtOrderNumber.Text = "";
                radioGrpBuySellJaltenor.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Looks up the display text for a category; if no entry exists it falls back to the enum
        /// name instead of throwing.
        /// </summary>
        private static string GetSupportCategoryValue(EnumSupportSpinnerCategory category)
        {
            return DictionarySupportSpinnerCategory.TryGetValue(category, out var categoryValue) ? categoryValue : category.ToString();
        }
    }

    #region SupportWebViewClient

    /// <summary>
    /// Reports WebView load progress and failures to the activity's progress bar and error text.
    /// </summary>
    public class SupportWebViewClient : WebViewClient
    {
        private readonly ProgressBar progressBar;
        private readonly Activity activityInstance;
        private readonly TextView txtErrorMessage;

        public SupportWebViewClient(Activity activityInstance, ProgressBar progressBar, TextView txtErrorMessage)
        {
            this.progressBar = progressBar;
            this.activityInstance = activityInstance;
            this.txtErrorMessage = txtErrorMessage;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
        }

        /// <summary>
        /// about:blank is skipped because the error and retry paths load it as a blank step; hiding
        /// the bar then would hide it before the real form has loaded.
        /// </summary>
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            if (url != "about:blank")
            {
                progressBar.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// async void is needed to await the connectivity check inside this override; this callback
        /// fires for any failed resource the page requests, including iframe content, and each
        /// failure replaces the whole form with the error text.
        /// </summary>
        public override async void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            base.OnReceivedError(view, request, error);

            // Clearing and hiding the WebView keeps the browser's own error page from showing
            // behind the message.
            view.LoadUrl("about:blank");
            view.Visibility = ViewStates.Gone;
            // The error text differs by connectivity: offline gives an internet-retry message,
            // online gives a page-load error.
            if (!await Common.IsConnectedToInternet())
            {
                this.txtErrorMessage.Text = Common.GetStringResource(activityInstance, Resource.String.strInternetErrorRetry);
            }
            else
            {
                this.txtErrorMessage.Text = Common.GetStringResource(activityInstance, Resource.String.strUnAbleToLoadPageError);
            }
            
            progressBar.Visibility = ViewStates.Invisible;
            // The error text is clickable, and OnErrorTextClick uses it to restore the WebView and
            // reload the form.
            txtErrorMessage.Visibility = ViewStates.Visible;
        }
    }

    #endregion
}
