/*
 * Loads HTML into a WebView off the UI thread from one of four sources: content fetched by one key
 * or a list of keys from ContentRepository, a web page scraped with Jsoup for one CSS class, a raw
 * resource file, or a string resource. LoadHTMLData starts a BackgroundWorker, and its DoWork
 * handler picks the source from the constructor arguments, rewrites the markup, and posts the
 * WebView load and progress-bar changes through RunOnUiThread. Failures show a retry Snackbar that
 * calls LoadHTMLData again, or fall back to static text when showLocal is set. FAQData is a
 * separate holder for one expandable FAQ row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using RalriLin.RepositoriesV1.Content;
using Java.Util.Regex;
using Org.Jsoup;
using Org.Jsoup.Nodes;
using Org.Jsoup.Select;
using System.Collections.Generic;
using Android.Text;
using Google.Android.Material.Snackbar;
using RalriLin.EntitiesV1.Content;
using System.Net;

namespace IxtaLia.Helpers
{
    /// <summary>
    /// Holds everything one load needs, set once in the constructor, so a retry from the Snackbar
    /// repeats exactly the same load.
    /// </summary>
    public class HTMLHandler
    {
        //PRIVATE VARIABLES
        private Activity activityInstance;
        private string url;
        private int resourceId;
        private WebView webviewContainer;
        private readonly ProgressBar progressbar;
        private TextView snackbarView;
        private string contentKey;
        private bool showLocal;
        private readonly BackgroundWorker backgroundWorker;
        private List<string> contentKeyList;
        private string storeshtml;

        /// <summary>
        /// The source is chosen in this order: a non-empty url with a key, then a non-empty url
        /// with a key list, then the url page itself, then resourceId. With the default key of ""
        /// and a null list, a non-empty url always goes straight to scraping.
        /// </summary>
        public HTMLHandler(Activity activityInstance, string url, int resourceId,WebView webviewContainer, ProgressBar progressbar, TextView snackbarView, string key = "", bool showLocal = false, List<string> contentKeyList = null, string storeshtml = "")
        {
            this.activityInstance = activityInstance;
            this.url = url;
            this.resourceId = resourceId;
            this.contentKey = key;
            this.showLocal = showLocal;
            this.webviewContainer = webviewContainer;
            // A null bar or snackbar anchor is replaced by a new view that is never attached, so
            // later code can use both fields without null checks.
            this.progressbar = progressbar is null ? new ProgressBar(activityInstance) : progressbar;
            this.snackbarView = snackbarView is null ? new TextView(activityInstance) : snackbarView;
            this.contentKeyList = contentKeyList;
            this.storeshtml = storeshtml;
            
            

            backgroundWorker = new BackgroundWorker();
            // Cancellation is off, so once a load starts it always runs to one of its return
            // points or catch blocks.
            backgroundWorker.WorkerSupportsCancellation = false;
            // DoWork runs on a thread-pool thread, which is why every view change in the handler
            // is posted with RunOnUiThread.
            backgroundWorker.DoWork += new DoWorkEventHandler(DownloadAndLoadHTMLData);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);


        }



        /// <summary>
        /// functin to handle html using backgroundworker
        /// backgroundworker to download content can run asynchronously
        /// 
        /// </summary>
        public void LoadHTMLData()
        {
            //runs the worker asynchronously
            if (!backgroundWorker.IsBusy)
            {
                // The IsBusy guard drops a second call while a load is running; RunWorkerAsync
                // throws InvalidOperationException if it is called on a busy worker.
                backgroundWorker.RunWorkerAsync();
            }
               
        }



        /// <summary>
        /// Works as a chain of fallbacks. A keyed fetch that returns a list renders it and returns
        /// early; a null list falls through to scraping url. Anything thrown, including First() on
        /// an empty list, lands in the catch blocks below.
        /// </summary>
        private async void DownloadAndLoadHTMLData(Object sender, DoWorkEventArgs e)
        {
            try
            {
                if(progressbar != null)
                {
                    activityInstance.RunOnUiThread(() =>
                    {
                        progressbar.Visibility = ViewStates.Visible;
                    });

                }
                 

                
                string errorMessage = "";


                // Starts empty so the emptiness check further down also works on the resource
                // paths, where no page is scraped.
                Elements tmpClassElements = new Elements();
                String wbGenericQuestionsContent = "";


                if (!string.IsNullOrEmpty(url))
                {
                    if (!string.IsNullOrEmpty(contentKey))
                    {

                        List<string> contentKeys = new List<string>();
                        contentKeys.Add(contentKey);

                        // The second argument is passed as it stands. Only the first returned item
                        // is rendered.
                        List<Content> contentList = await ContentRepository.GetContent(contentKeys,5);

                        if (contentList != null)
                        {
                            

                            // Each render path starts with this stylesheet link. The base URL
                            // given to LoadDataWithBaseURL resolves style.css against the app's
                            // assets folder.
                            string objHtmlData = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + contentList.First().content.ToString();

                            // Only these two spellings of the break tag are stripped; a plain
                            // "<br>" stays in the markup.
                            objHtmlData = objHtmlData.Replace("<br />", "");
                            objHtmlData = objHtmlData.Replace("<br/>", "");

                            // For the franchise key, relative image sources get the shop host
                            // prepended so they load under the file-based base URL. This happens
                            // only when the content does not already reference the shop's image
                            // path. Inline "height:30" styles become auto so images keep their
                            // aspect ratio.
                            if (contentList[0].contentKey.Equals("franchise/body"))
                            {
                                
                                
                                if (!objHtmlData.Contains("static.shop.example/images/"))
                                {
                                    objHtmlData = objHtmlData.Replace("img src=\"", "img src=\"https://uk.shop.example");
                                    objHtmlData = objHtmlData.Replace("img src='", "img src='https://uk.shop.example");
                                  
                                }

                                objHtmlData = objHtmlData.Replace("height:30", "height:auto");
                            }




                            Document objDoc = Jsoup.Parse(objHtmlData);

                            // Swaps a YouTube embed for the iframe template. The embed src is
                            // taken as scheme-relative, so "https:" is prepended before
                            // extractYTId reads the video id.
                            if (objHtmlData.Contains("youtube") && !objDoc.Select("embed").IsEmpty)
                            {
                                Element objEmbedNode = objDoc.Select("embed").First();
                                string strUrl = "https:" + objEmbedNode.Attr("src");

                                string vidId = extractYTId(strUrl);

                                string objEmbedNode_str = objDoc.Select("object").First().ToString();


                                // The quoted embed URL replaces the NEW_URL placeholder in the
                                // youtube_iframe string resource.
                                string strEmbedNode_str = "\"https://www.youtube.com/embed/" + vidId + "?feature=player_embedded\"";

                                string strNewHtml = Common.GetStringResource(activityInstance, Resource.String.youtube_iframe).Replace("NEW_URL", strEmbedNode_str);

                                objEmbedNode_str.Replace("\"", "'");

                                string old_html = objDoc.Select("embed").First().ToString();
                                // Jsoup writes attributes with double quotes, so the serialized
                                // embed is turned into single quotes before it is matched. The
                                // replacement happens only if the source text spells the tag
                                // exactly that way; otherwise the markup is left unchanged.
                                old_html = old_html.Replace("\"", "'");

                                if (objHtmlData.Contains(old_html))
                                {
                                    objHtmlData = objHtmlData.Replace(old_html, strNewHtml);
                                }
                            }


                            //if extra content exists.. usefull for stores page(appending the store mai info)
                            if (!string.IsNullOrEmpty(storeshtml))
                            {
                                // Extra markup is placed in front of everything, including the
                                // stylesheet link.
                                objHtmlData = storeshtml + objHtmlData;
                            }


                            activityInstance.RunOnUiThread(() =>
                            {
                                // The inline style scales every image down to the view's width and
                                // centres it on its own line.
                                webviewContainer.LoadDataWithBaseURL("file:///android_asset/", "<style>img{display: inline-block;height: auto;max-width: 100%;display: block;margin: 0 auto;}</style>" + objHtmlData, "text/html", "UTF-8", null);
                                webviewContainer.SetWebViewClient(new CustomWebViewClient(activityInstance));
                                progressbar.Visibility = ViewStates.Gone;
                                webviewContainer.Visibility = ViewStates.Visible;
                            });
                        
                            // Returns so the url is not scraped as well once keyed content has
                            // rendered.
                            return;
                        }



                       

                    }
                    else if (contentKeyList != null)
                    {

                        // Used when no single key is given, for example the repairs page, where a
                        // title and a body come back as two items.
                        List<Content> contentList = await ContentRepository.GetContent(contentKeyList,5);

                        if (contentList != null)
                        {
                            string headerContent = "";
                            string objHtmlData = "";
                            
                            

                            // Each of the two items is sorted by key. If item 0 is "repairs/title"
                            // it becomes the header, and if item 1 is "repairs/body" it becomes
                            // the body. When they arrive reversed, item 0 goes to the body and
                            // item 1 to the header. With fewer than two items both stay empty and
                            // only the stylesheet link is loaded.
                            if (contentList.Count >= 2)
                            {
                                if (contentList[0].contentKey.Equals("repairs/title"))
                                {
                                    headerContent = contentList[0].content.ToString();
                                }
                                else
                                {
                                    objHtmlData = contentList[0].content.ToString();
                                }

                                if (contentList[1].contentKey.Equals("repairs/body"))
                                {
                                    objHtmlData = contentList[1].content.ToString();
                                }
                                else
                                {
                               
                                    headerContent = contentList[1].content.ToString();
                                }
                              
                                
                                
                            }

                            // The two break tags added here are removed by the replacements below,
                            // which leaves only the empty paragraph between header and body.
                            objHtmlData = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + headerContent + "<p></p><br/><br/>" + objHtmlData;
                         
                            objHtmlData = objHtmlData.Replace("<br />", "");
                            objHtmlData = objHtmlData.Replace("<br/>", "");
                            
                            

                            activityInstance.RunOnUiThread(() =>
                            {
                                webviewContainer.LoadDataWithBaseURL("file:///android_asset/", "<style>img{display: inline-block;height: auto;max-width: 100%;display: block;margin: 0 auto;}</style>" + objHtmlData, "text/html", "UTF-8", null);
                                webviewContainer.SetWebViewClient(new CustomWebViewClient(activityInstance));
                                progressbar.Visibility = ViewStates.Gone;
                                webviewContainer.Visibility = ViewStates.Visible;
                            });

                           
                            return;
                        }

                     
                    }


                    // Fetches the page with a 60000 ms timeout, no redirect following and a
                    // deviceCategory=mobile cookie. Execute().Body() returns the response body as
                    // text.
                    string weburl = Jsoup.Connect(url).Timeout(60000).Method(ConnectionMethod.Get).FollowRedirects(false).Cookie("deviceCategory", "mobile").Execute().Body();

                    // Renames the blog container's class so the selector for blog pages below can
                    // find it.
                    weburl = weburl.Replace("div class=\"blogpageJaltenor blogdetails", "div class=\"blogpageCexblogdetails");

                    if (weburl.Contains("src=\"//www.facebook.com"))
                    {
                        weburl = weburl.Replace("src=\"//www.facebook.com", "src=\"https://www.facebook.com");
                    }
                    

                    Document objWebDoc = Jsoup.Parse(weburl);

                    // Blog detail URLs keep only the renamed blog container; every other page
                    // keeps elements with the otherpageContent class.
                    if (url.Contains("blogDetails"))
                    {
                        tmpClassElements = objWebDoc.GetElementsByClass("blogpageCexblogdetails");
                    }
                    else
                    {
                        tmpClassElements = objWebDoc.GetElementsByClass("otherpageContent");
                    }
                }
                else if (resourceId != 0 && activityInstance.Resources.GetResourceTypeName(resourceId) == "raw")
                {
                    //a raw page (the ES and IC help pages) is read whole: GetString gives only a raw resource's file path
                    using (var reader = new System.IO.StreamReader(activityInstance.Resources.OpenRawResource(resourceId)))
                    {
                        // The whole file text is read and rendered as HTML through the final
                        // render step.
                        wbGenericQuestionsContent = reader.ReadToEnd();
                    }
                }
                else
                {
                    // Any non-raw resourceId, including 0, is read as a string resource.
                    wbGenericQuestionsContent = Common.GetStringResource(activityInstance, resourceId);  //resource id ..a string
                }




                // Only one of the two values can be set on a given path. If the scrape matched
                // nothing or the resource text is empty, a retry Snackbar is shown and the
                // progress bar is hidden.
                if (tmpClassElements.IsEmpty && string.IsNullOrEmpty(wbGenericQuestionsContent))
                {
                    errorMessage = Common.GetStringResource(activityInstance, Resource.String.unexpected_error);
                    Snackbar.Make(snackbarView, errorMessage, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(activityInstance, Resource.String.retry), v => { LoadHTMLData(); }).Show();

                    activityInstance.RunOnUiThread(() =>
                    {
                        progressbar.Visibility = ViewStates.Gone;
                    });

                 

                    return;
                }

                // Elements.ToString() joins the outer HTML of every matched element, so a page
                // with several matching containers renders them all in document order.
                string htmlData = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + (!string.IsNullOrEmpty(url) ? tmpClassElements.ToString() : wbGenericQuestionsContent);

                activityInstance.RunOnUiThread(() =>
                {
                    webviewContainer.LoadDataWithBaseURL("file:///android_asset/", "<style>img{display: inline-block;height: auto;max-width: 100%;display: block;margin: 0 auto;}</style>" + htmlData, "text/html", "UTF-8", null);
                    webviewContainer.SetWebViewClient(new CustomWebViewClient(activityInstance));
                    webviewContainer.Visibility = ViewStates.Visible;
                });


                activityInstance.RunOnUiThread(() =>
                {
                    progressbar.Visibility = ViewStates.Gone;
                });

                

            }
            catch (System.TimeoutException)
            {
                //no internet connection..throw exception showing that
                if (!showLocal)
                {
                    // With showLocal set, a timeout shows the static fallback instead of an error.
                    this.ShowWebViewError(Common.GetStringResource(activityInstance, Resource.String.error_occured) ?? "");
                   
                }
                else
                {
                    ShowStaticData();
                }

            }
            catch (WebException)
            {
                //no internet connection..throw exception showing that
                if (!showLocal)
                {
                    // For the franchise key, a WebException only hides the progress bar and shows
                    // no message.
                    if(contentKey != "franchise/body")
                    {
                        this.ShowWebViewError(Common.GetStringResource(activityInstance, Resource.String.webview_unavailable) ?? "");
                    }
                    else
                    {
                        activityInstance.RunOnUiThread(() =>
                        {
                            progressbar.Visibility = ViewStates.Gone;

                        });
                    }
                 

                   
                }
                else
                {
                    ShowStaticData();
                }
            }
            catch( Exception ex)
            {
                // The connectivity check chooses between the unexpected-error and no-connection
                // messages; showLocal still takes precedence over both.
                if (await Common.IsConnectedToInternet())
                {

                    if (!showLocal)
                    {
                        this.ShowWebViewError(Common.GetStringResource(activityInstance, Resource.String.unexpected_error) ?? "");
                    }
                    else
                    {
                        this.ShowStaticData();
                    }

                }
                else
                {
                    
                    if (!showLocal)
                    {
                        this.ShowWebViewError(Common.GetStringResource(activityInstance, Resource.String.no_internetconnection) ?? "");
                    }
                    else
                    {
                        this.ShowStaticData();
                    }

                }
            }
        }

        public string extractYTId(string ytUrl)
        {
            string vidId = null;
            // Group 1 is the run of characters after the last matching marker, up to the first
            // '#', '&' or '?'. For example, a src ending in "embed/abc123?rel=0" gives "abc123". A
            // URL that does not match returns null.
            Matcher m = Pattern.Compile("^https?://.*(?:youtu.be/|v/|u/\\w/|embed/|watch?v=)([^#&?]*).*$", RegexOptions.CaseInsensitive).Matcher(ytUrl);
            if (m.Matches())
            {
                return (vidId = m.Group(1));
            }
            return vidId;
        }



        /// <summary>
        /// Only the "about/jaltenor/body" key has a fallback, built from the about_us string. Any
        /// other key leaves the view as it is. This method neither hides the progress bar nor makes
        /// the WebView visible.
        /// </summary>
        private void ShowStaticData()
        {

            string htmlData;

            switch (contentKey)
            {
                case "about/jaltenor/body":

                    htmlData = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + Common.GetStringResource(activityInstance, Resource.String.about_us);
                    activityInstance.RunOnUiThread(() =>
                    {
                        webviewContainer.LoadDataWithBaseURL("file:///android_asset/", "<style>img{display: inline-block;height: auto;max-width: 100%;display: block;margin: 0 auto;}</style>" + htmlData, "text/html", "UTF-8", null);
                        webviewContainer.SetWebViewClient(new CustomWebViewClient(activityInstance));
                    });

          
                    break;
            }


        }




        /// <summary>
        /// The bar is hidden on the UI thread first. The Snackbar stays until it is dismissed, and
        /// its retry action reruns the same load through LoadHTMLData, which does nothing while the
        /// worker is busy.
        /// </summary>
        private void ShowWebViewError(string message)
        {
             
            activityInstance.RunOnUiThread(() =>
              {
                  progressbar.Visibility = ViewStates.Gone;
              });

              
            Snackbar.Make(snackbarView, message, Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(activityInstance, Resource.String.retry), v => { LoadHTMLData(); }).Show();
        }


        //background work asynchronous haandles
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
     
        }
    }

    /// <summary>
    /// Holds one FAQ entry, with its id, detail text and an optional image view, plus whether its
    /// row is currently expanded.
    /// </summary>
    internal class FAQData
    {
        public bool expanded;
        public string FAQId;
        public string FAQDetail;
        public ImageView FAQImage;


        public FAQData(string FAQId, string FAQDetail, ImageView FAQImage)
        {
            this.FAQId = FAQId;
            this.FAQImage = FAQImage;
            this.FAQDetail = FAQDetail;
            expanded = false;

    
        }
         

        /// <summary>
        /// Leaves FAQImage null; expanded keeps its default of false.
        /// </summary>
        public FAQData(string FAQId, string FAQDetail)
        {
            this.FAQId = FAQId;
            this.FAQDetail = FAQDetail;
        }

        public FAQData()
        {

        }

        public string GetFAQId()
        {
            return FAQId;
        }
        public void SetFAQId()
        {
            this.FAQId = FAQId;
        }

        public string GetFAQDetail()
        {
            return FAQDetail;
        }
        public void SetFAQDetail()
        {
            this.FAQDetail = FAQDetail;
        }

        public ImageView GetFAQImage()
        {
            return FAQImage;
        }
        public void SetFAQImage()
        {
            this.FAQImage = FAQImage;
        }

        public bool IsExpanded()
        {
            return expanded;
        }
        /// <summary>
        /// Records the row's expanded state for IsExpanded to report.
        /// </summary>
        public void SetExpanded(bool expanded)
        {
            this.expanded = expanded;
        }
    }
}
