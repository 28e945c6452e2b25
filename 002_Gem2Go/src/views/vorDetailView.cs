/*
 * Loads a text entry for the current function and shows its title and its text in a full-width web
 * view. The list is fetched first; the UI is then built on the main thread from the first item
 * only. When `IfVersionId` is at most 312, the text is given to the web view as HTML body with an
 * extra form-rewriting script. Otherwise it is set as the web view's `Source` after the container
 * is added.
 */
using System;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class vorDetailView : MasterDetailView
    {
        public vorDetailView()
        {

        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            var funktion = data.Funktion;
            // `.Result` waits for the list before continuing. A null or empty list leaves the view
            // untouched.
            var text = connection.getDataList<jsonTextListItem>(funktion.ToString()).Result;
            if (text != null && text.Count > 0)
            {
                // Every view change below runs inside this main-thread callback, because loading
                // happens off the UI path.
                Device.BeginInvokeOnMainThread(() =>
                {


                    textItem item = new textItem();
                    item.loadFromJson(connection.Gnr, false, text[0]);
                    // The title header is always shown, even when the item has no text and no web
                    // view follows.
                    LoadStartElements(null, item.Title, null, true, false, true, false);
                    if (string.IsNullOrEmpty(item.Text) == false)
                    {
                        WebViewRender web = new WebViewRender(true, false, true);
                        web.NoBounces = true;

                        if (Gem2GoHttpConnection.IfVersionId <= 312)
                            web.HtmlBodyContent = item.Text;

                        web.NoWebViewResize = true;
                        web.AllowLinkKlick = true;
                        web.VerticalOptions = LayoutOptions.FillAndExpand;
                        web.HorizontalOptions = LayoutOptions.FillAndExpand;
                        web.LoadMetaData = true;
                        // The handler turns any URL starting with "http" into a web action through
                        // `OnSwitchContent`. It returns true for that URL and every other URL
                        // except "about:blank", which alone returns false.
                        web.OnNavigateTo += (s, u) =>
                        {
                            String url = u.ToString();
                            if (url.StartsWith("http"))
                            {
                                OnSwitchContent(this, new ActionLoadEventArgs()
                                {
                                    TypeOfAction = ActionType.Web,
                                    ActionValue = url
                                });
                                return true;
                            }
                            else if (url != "about:blank")
                                return true;

                            return false;
                        };

                        StackLayout test = new StackLayout();
                        test.HorizontalOptions = LayoutOptions.FillAndExpand;
                        test.VerticalOptions = LayoutOptions.FillAndExpand;

                        test.Children.Add(web);

                        // The script retries every second until the page has at least one form. It
                        // then prefixes "https:" to each form action attribute not beginning with
                        // "http". POST forms become GET and get a hidden input `L` appended. A
                        // style rule hides the tariff wrapper.
                        if (Gem2GoHttpConnection.IfVersionId <= 312)
                            web.ExtraScripts = "<script> function findForm(){ " +
                                " if (document.forms && document.forms.length > 0) " +
                                " { " +
                                " for (var i = 0; i < document.forms.length; i++) " +
                                " { " +
                                " if (document.forms[i].getAttribute(\"action\").indexOf(\"http\") != 0)" +
                                        "\t\t document.forms[i].action = \"https:\" + document.forms[i].getAttribute(\"action\"); " +
                                " if (document.forms[i].getAttribute(\"method\") == \"POST\") " +
                                " { " +
                                " document.forms[i].method = \"GET\"; " +
                                "\t  var input = document.createElement(\"input\"); " +
                                " input.type = \"hidden\"; " +
                                " input.name = \"L\"; " +
                                " input.value = \"vs_voranachb\"; " +
                                " document.forms[i].appendChild(input); " +
                                " } } " +
                                " } " +
                                " else { " +
                                 " setTimeout(function(){ findForm(); }, 1000); " +
                                " } " +
                                " } " +
                            " findForm(); " +
                            "</script>" +
                            "<style>.hfs_tariffWrapRight{ display:none;}</style>";

                        addContainer(ContainerType.FullWidth, test, true, true);

                        // For versions above 312, the item text is assigned as `Source` only after
                        // the web view is in the container, instead of as HTML body.
                        if (Gem2GoHttpConnection.IfVersionId > 312)
                            web.Source = item.Text;
                    }
                });
            }
        }
    }
}
